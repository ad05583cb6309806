using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Common.Logging;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.UI.WPF.TreeWithPages;
using SyreLio.Target.Model;
using DraleLix.GMAS.MMCLibDotNET.Personality;

namespace SyreLio.GmasConfigurator.ViewModel
{
    /// <summary>
    /// Base of the configurator's page models. Each controller parameter of the page (ParamNames)
    /// maps to a property (ParamPropertyNames); values read from the controller, their ranges
    /// (&lt;property&gt;MinValue, &lt;property&gt;MaxValue) and their field colours
    /// (&lt;property&gt;Background) are set on those properties by name. A property setter reports
    /// a user edit through OnParameterChanged; edits made while the page is being read from the
    /// controller (ParamChangingByGmasConfigurator) are not reported.
    /// </summary>
    public class GmasConfiguratorPageModel : INotifyPropertyChanged, IPageModel
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(GmasConfiguratorPageModel));

        /// <summary>
        /// Colour of a field whose value failed or is out of range.
        /// </summary>
        private const string InvalidBackground = "#FFFDFAB7";

        private const string ValidBackground = "White";

        /// <summary>
        /// Changes of a value smaller than this are not changes.
        /// </summary>
        protected const double Epsilon = 1e-9;

        public delegate void ParameterChangedEventHandler(string changedParamName, object value);

        public event ParameterChangedEventHandler ParameterChanged;

        protected GmasConfiguratorToolModel _toolModel;

        private readonly HashSet<string> _invalidParamsNames = new HashSet<string>();

        public GmasConfiguratorPageModel()
        {
            Enabled = true;
            Navigable = true;
            InvalidProperties = new Dictionary<string, string>();
        }

        #region Properties

        public GmasConfiguratorPageModelID ID { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The page's title, the resource "&lt;Name&gt;_Headline".
        /// </summary>
        public string Headline
        {
            get { return Name == null ? null : Properties.Resources.ResourceManager.GetString(Name + "_Headline"); }
        }

        public GmasConfiguratorToolModel ToolModel
        {
            get { return _toolModel; }
            set
            {
                if (_toolModel != value)
                {
                    var oldModel = _toolModel;
                    _toolModel = value;
                    OnToolModelChange(oldModel);
                }
            }
        }

        /// <summary>
        /// The controller parameters the page shows, by full name.
        /// </summary>
        public List<string> ParamNames { get; set; }

        /// <summary>
        /// Parameter name to the name of the property that shows it.
        /// </summary>
        public Dictionary<string, string> ParamPropertyNames { get; set; }

        public List<string> PropertyNames { get; set; }

        /// <summary>
        /// Set while the page is read from the controller, so that the values it sets are not
        /// taken for user edits.
        /// </summary>
        public bool ParamChangingByGmasConfigurator { get; set; }

        public bool IsConnected
        {
            get { return ToolModel != null && ToolModel.SelectedTarget != null && ToolModel.SelectedTarget.Connected; }
        }

        /// <summary>
        /// The page's parameters whose last write failed (the tool's failed list holds their
        /// messages).
        /// </summary>
        public HashSet<string> FailedParamsNames
        {
            get
            {
                var names = new HashSet<string>();
                if (ToolModel != null && ToolModel.ParamsModel != null && ParamNames != null)
                {
                    foreach (var name in ParamNames.Where(n => ToolModel.ParamsModel.FailedParamsNames.ContainsKey(n)))
                    {
                        names.Add(name);
                    }
                }
                return names;
            }
        }

        /// <summary>
        /// The page's parameters whose value is out of its range.
        /// </summary>
        public HashSet<string> InvalidParamsNames
        {
            get { return _invalidParamsNames; }
        }

        /// <summary>
        /// Why each invalid parameter of the page is invalid, by parameter name.
        /// </summary>
        public Dictionary<string, string> InvalidProperties { get; set; }

        #endregion

        #region IPageModel

        public bool Enabled { get; set; }

        public bool Navigable { get; set; }

        public bool IsDirty { get; set; }

        public bool IsSelected { get; set; }

        public bool IsCurrentPage { get; set; }

        public List<IPageModel> Pages { get; set; }

        public IList<IPageModel> EnabledPages
        {
            get { return Pages == null ? null : Pages.Where(p => p.Enabled).ToList(); }
        }

        public IPageModel GetPageModel(string name)
        {
            if (Pages == null)
            {
                return null;
            }

            foreach (var page in Pages)
            {
                var found = page.Name == name ? page : page.GetPageModel(name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public bool CanLeavePage()
        {
            return true;
        }

        #endregion

        #region Page life

        protected virtual void OnToolModelChange(GmasConfiguratorToolModel oldModel)
        {
        }

        public virtual void OnPageEnter()
        {
            IsCurrentPage = true;
        }

        public virtual void OnPageExit()
        {
            IsCurrentPage = false;
        }

        public void OnStatusChanged()
        {
            OnPropertyChanged("IsDirty");
        }

        public virtual void UpdatePage(UpdateSource source)
        {
            OnUpdatePage(source);
        }

        /// <summary>
        /// After the page was read: a new target or connection may bring other ranges.
        /// </summary>
        protected void OnUpdatePage(UpdateSource source)
        {
            if (source == UpdateSource.SelectedTargetChanged || source == UpdateSource.TargetConnection)
            {
                GetRangeParameter();
            }
            OnPropertyChanged("IsConnected");
        }

        #endregion

        #region Parameters

        protected void OnParameterChanged(string paramName, object value)
        {
            if (ParamChangingByGmasConfigurator)
            {
                return;
            }

            var handler = ParameterChanged;
            if (handler != null)
            {
                handler(paramName, value);
            }
        }

        /// <summary>
        /// A user edit of one axis's parameter (a group page edits its axes one by one); true when
        /// it became a pending change.
        /// </summary>
        public bool SafelyUpdateParamByFullName(string axesName, string paramName, object value)
        {
            return ToolModel != null && ToolModel.SafelyUpdateParamByFullName(axesName, paramName, value);
        }

        /// <summary>
        /// Sets each parameter's range from the controller's personality.
        /// </summary>
        public void GetRangeParameter()
        {
            if (ToolModel == null || ToolModel.MaestroPersonality == null || ParamNames == null)
            {
                return;
            }

            foreach (var name in ParamNames)
            {
                var param = GetMaestroParameter(name);
                if (param != null)
                {
                    SetMinMaxValue(name, param.Min, param.Max);
                }
            }
        }

        private MaestroParameter GetMaestroParameter(string name)
        {
            if (ToolModel.MaestroPersonality.ParametersDictionary.ContainsKey(name))
            {
                return ToolModel.MaestroPersonality.ParametersDictionary[name] as MaestroParameter;
            }

            var target = ToolModel.GmasTarget;
            if (target != null && target.ParameterContainer != null && target.ParameterContainer.ExtraParameters.ContainsKey(name))
            {
                return target.ParameterContainer.ExtraParameters[name];
            }
            return null;
        }

        /// <summary>
        /// The text a message gives for a parameter: the name of the field that shows it.
        /// </summary>
        public string GeNameParameter(string paramName)
        {
            string propertyName;
            if (ParamPropertyNames != null && ParamPropertyNames.TryGetValue(paramName, out propertyName))
            {
                return propertyName;
            }
            return null;
        }

        public virtual void SetValue(string sparam, object value)
        {
            var property = GetParamProperty(sparam, string.Empty);
            if (property == null || value == null)
            {
                return;
            }

            try
            {
                var type = property.PropertyType;
                if (type.IsEnum)
                {
                    value = Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
                }
                else if (!type.IsInstanceOfType(value))
                {
                    string text = value as string;
                    if (text != null && text.Contains("0x"))
                    {
                        int hex;
                        StringHelper.TryParseHexInt32(text, out hex);
                        value = hex;
                    }
                    value = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                }
                property.SetValue(this, value, null);
            }
            catch (Exception ex)
            {
                Log.Error("SetValue " + sparam, ex);
            }
        }

        public virtual void SetBackground(string sparam, string color)
        {
            var property = GetParamProperty(sparam, "Background");
            if (property != null && property.PropertyType == typeof(string))
            {
                property.SetValue(this, color, null);
            }
        }

        public virtual void SetMinMaxValue(string nameEnum, double min, double max)
        {
            SetBound(GetParamProperty(nameEnum, "MinValue"), min);
            SetBound(GetParamProperty(nameEnum, "MaxValue"), max);
        }

        private void SetBound(PropertyInfo property, double bound)
        {
            if (property == null || property.PropertyType.IsEnum)
            {
                return;
            }

            try
            {
                property.SetValue(this, Convert.ChangeType(bound, property.PropertyType, CultureInfo.InvariantCulture), null);
            }
            catch (Exception ex)
            {
                Log.Error("SetMinMaxValue " + property.Name, ex);
            }
        }

        /// <summary>
        /// The property that shows a parameter, with a suffix (MinValue, MaxValue, Background).
        /// </summary>
        private PropertyInfo GetParamProperty(string paramName, string suffix)
        {
            string propertyName;
            if (ParamPropertyNames == null || paramName == null || !ParamPropertyNames.TryGetValue(paramName, out propertyName))
            {
                return null;
            }
            var property = GetType().GetProperty(propertyName + suffix);
            return property != null && property.CanWrite ? property : null;
        }

        #endregion

        #region Validation, revert

        /// <summary>
        /// Marks every numeric parameter whose value lies outside its range, in the page and in
        /// the tool's list of invalid parameters.
        /// </summary>
        public void Validate()
        {
            if (ParamNames == null)
            {
                return;
            }

            foreach (var name in ParamNames)
            {
                var value = GetNumber(GetParamProperty(name, string.Empty));
                var min = GetNumber(GetParamProperty(name, "MinValue"));
                var max = GetNumber(GetParamProperty(name, "MaxValue"));
                if (value == null || min == null || max == null || max <= min)
                {
                    continue;
                }

                if (value < min || value > max)
                {
                    var message = string.Format(CultureInfo.InvariantCulture, "{0} [{1}, {2}]", value, min, max);
                    _invalidParamsNames.Add(name);
                    InvalidProperties[name] = message;
                    if (ToolModel != null && ToolModel.ParamsModel != null)
                    {
                        ToolModel.ParamsModel.InvalidParamsNames[name] = message;
                    }
                    SetBackground(name, InvalidBackground);
                }
                else if (_invalidParamsNames.Remove(name))
                {
                    InvalidProperties.Remove(name);
                    if (ToolModel != null && ToolModel.ParamsModel != null)
                    {
                        ToolModel.ParamsModel.InvalidParamsNames.Remove(name);
                    }
                    SetBackground(name, ValidBackground);
                }
            }

            if (ToolModel != null && ToolModel.ParamsModel != null)
            {
                ToolModel.ParamsModel.OnInvalidParamsChanged();
            }
        }

        private double? GetNumber(PropertyInfo property)
        {
            if (property == null || !property.CanRead || property.PropertyType.IsEnum || property.PropertyType == typeof(bool)
                || !property.PropertyType.IsPrimitive)
            {
                return null;
            }
            return Convert.ToDouble(property.GetValue(this, null), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A page with out-of-range values can't be left.
        /// </summary>
        public bool CanDeactivate()
        {
            return _invalidParamsNames.Count == 0;
        }

        /// <summary>
        /// Drops the page's pending edits, those of the selected target and, for a group, those of
        /// its axes.
        /// </summary>
        public void Revert()
        {
            if (ToolModel == null || ToolModel.SelectedTarget == null || ParamNames == null)
            {
                return;
            }

            var groups = new List<string> { ToolModel.GetGroupParametersName(ToolModel.SelectedTarget) };
            if (ToolModel.SelectedTarget.TargetType == TargetType.Group && ToolModel.GmasTarget != null)
            {
                groups.AddRange(ToolModel.GetAxisInGroup());
            }

            foreach (var group in groups)
            {
                foreach (var name in ParamNames)
                {
                    ToolModel.ChangedParams.RemoveByFullName(group, name, true);
                }
            }
        }

        public void ClearFailedParams()
        {
            if (ToolModel == null || ToolModel.ParamsModel == null || ParamNames == null)
            {
                return;
            }

            foreach (var name in ParamNames)
            {
                ToolModel.ParamsModel.FailedParamsNames.Remove(name);
            }
            ToolModel.ParamsModel.OnFailedParamsChanged();
        }

        public void ClearFailedAndInvalidParams()
        {
            ClearFailedParams();
            if (ToolModel != null && ToolModel.ParamsModel != null)
            {
                foreach (var name in _invalidParamsNames)
                {
                    ToolModel.ParamsModel.InvalidParamsNames.Remove(name);
                }
            }
            _invalidParamsNames.Clear();
            InvalidProperties.Clear();
            if (ToolModel != null && ToolModel.ParamsModel != null)
            {
                ToolModel.ParamsModel.OnInvalidParamsChanged();
            }
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
