/*
 * View model for the fast-reference settings page. It offers a two-entry list of fast-reference
 * modes, each pairing an enum value with a display string, and rebuilds that list when
 * UpdateFastReferenceMode reports whether velocity is supported, copying the flag into the page
 * model. Parameter changes raised by the page model are passed to SafelyUpdateParamByFullName. The
 * update command sets the model's IsUpdate flag and runs the repository's
 * "WriteParametersCommand". It is enabled only when a connected target is selected, the target has
 * a pending "FAST_REFERENCE" change and the page model's mode is AsIs.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Controller.Command;
using SyreLio.GmasConfigurator.ViewModel.Model;
using SyreLio.GmasConfigurator.ViewModel.Properties;
using GalaSoft.MvvmLight.Command;
using System.Collections.ObjectModel;
using SyreLio.Core.Base.Threading;

namespace SyreLio.GmasConfigurator.ViewModel
{
    public class FastReferenceSettingPageVM : GmasConfiguratorPageVM
    {
        /// <summary>
        /// Reports exceptions caught while CanUpdate evaluates the update condition.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(FastReferenceSettingPageVM));

        /// <summary>
        /// Parameter names passed to ToolModel.ChangedParams.ContainsAtLeastOne in CanUpdate; the
        /// constructor fills it with "FAST_REFERENCE" alone.
        /// </summary>
        private readonly List<string> _updateParamNames;

        #region public members
        private ObservableCollection<KeyValuePair<FastReferenceModeEnum, string>> _fastReferenceModeOptions;
        /// <summary>
        /// The setter raises PropertyChanged only when a different collection instance is assigned,
        /// so the code replaces the whole list to make bound controls reload.
        /// </summary>
        public ObservableCollection<KeyValuePair<FastReferenceModeEnum, string>> FastReferenceModeOptions
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _fastReferenceModeOptions; }
            set
            {
                if (_fastReferenceModeOptions != value)
                {
                    _fastReferenceModeOptions = value;
                    RaisePropertyChanged("FastReferenceModeOptions");
                }
            }
        }


        public FastReferenceSettingPageVM()
        {
            ID = GmasConfiguratorPageModelID.FastReferenceSetting;
            // The Position entry starts with the Position_Velocity label; UpdateFastReferenceMode
            // later chooses the label from the reported velocity support.
            FastReferenceModeOptions = new ObservableCollection<KeyValuePair<FastReferenceModeEnum, string>>
            {
                new KeyValuePair<FastReferenceModeEnum, string>(FastReferenceModeEnum.Position, Resources.Position_Velocity),
                new KeyValuePair<FastReferenceModeEnum, string>(FastReferenceModeEnum.AsIs, Resources.UserValue),
            };
            _updateParamNames = new List<string>();
            _updateParamNames.Add("FAST_REFERENCE");
            // Runs after _updateParamNames is filled because CanCmdUpdate, which reads that list,
            // becomes reachable once cmdUpdate exists.
            InitCommands();
        }

        #endregion
        #region Register model events

        /// <summary>
        /// The handler removed in UnRegisterModelEvents is a new delegate instance, and removal
        /// still works because delegates compare equal by target and method.
        /// </summary>
        protected override void RegisterModelEvents()
        {
            _model.ParameterChanged += new GmasConfiguratorPageModel.ParameterChangedEventHandler(Model_ParameterChanged);
        }
        
        protected override void UnRegisterModelEvents()
        {
            _model.ParameterChanged -= new GmasConfiguratorPageModel.ParameterChangedEventHandler(Model_ParameterChanged);
        }

        /// <summary>
        /// Every changed parameter name and value goes unfiltered to the base-class update helper.
        /// </summary>
        void Model_ParameterChanged(string changedParamName, object value)
        {
            SafelyUpdateParamByFullName(changedParamName, value);
        }

        #endregion

        /// <summary>
        /// Classifies this page as an axis-level page.
        /// </summary>
        public override TypePageEnum TypePage()
        {
            return TypePageEnum.Axis;
        }

        #region Fast Reference Mode

        /// <summary>
        /// With velocitySupport true, the Position entry reads Position_Velocity; with false, it
        /// reads Position. The AsIs entry is always UserValue. Assigning a new collection raises
        /// PropertyChanged once. The model receives the flag only when it is a
        /// FastReferenceSettingPageModel.
        /// </summary>
        public void UpdateFastReferenceMode(bool velocitySupport)
        {
            string velocitysupportString = Resources.Position;
            if (velocitySupport)
                velocitysupportString = Resources.Position_Velocity;

            FastReferenceModeOptions = new ObservableCollection<KeyValuePair<FastReferenceModeEnum, string>>
            {
                new KeyValuePair<FastReferenceModeEnum, string>(FastReferenceModeEnum.Position, velocitysupportString),
                new KeyValuePair<FastReferenceModeEnum, string>(FastReferenceModeEnum.AsIs, Resources.UserValue),
            };

            _velocitySupport = velocitySupport;

            if (Model is FastReferenceSettingPageModel)
                ((FastReferenceSettingPageModel)Model).VelocitySupport = velocitySupport;
        }

        #endregion

        #region Commands

        #region Commands properties
        /// <summary>
        /// Last flag passed to UpdateFastReferenceMode.
        /// </summary>
        private bool _velocitySupport;
        /// <summary>
        /// Result left by CanUpdate and returned by CanCmdUpdate.
        /// </summary>
        private bool _canUpdate;

        public RelayCommand cmdUpdate { get; set; }

        #endregion

        #region Commands init

        private void InitCommands()
        {
            cmdUpdate = new RelayCommand(OnCmdUpdate, CanCmdUpdate);
            UpdateComandsState();
        }

        #endregion

        #region Commands Functions

        private void UpdateComandsState()
        {
            cmdUpdate.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// IsUpdate is set before the write command executes with this page as its parameter. If
        /// the repository has no such command, nothing is written but the flag stays set.
        /// Enablement is then re-evaluated.
        /// </summary>
        private void OnCmdUpdate()
        {
            if (Model is FastReferenceSettingPageModel)
                ((FastReferenceSettingPageModel)Model).IsUpdate = true;

            ICommand command = CommandRepository.Instance.GetCommand("WriteParametersCommand");
            if (command != null)
                command.Execute(this);

            cmdUpdate.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Refreshes _canUpdate through CanUpdate, then returns whatever value that field holds.
        /// </summary>
        private bool CanCmdUpdate()
        {
            CanUpdate();
            return _canUpdate;
        }


        /// <summary>
        /// The check runs through DispatchService.Invoke. Example: the target is connected and
        /// FAST_REFERENCE is changed, but the mode is Position, so the result is false. If the
        /// check throws, the error is logged and _canUpdate keeps its previous value.
        /// </summary>
        public void CanUpdate()
        {
            DispatchService.Invoke(new Action(()=> 
            { 
                try
                {
                    // The cast of Model to FastReferenceSettingPageModel throws when the model is
                    // of another type, and that exception lands in the catch below.
                    if (ToolModel.SelectedTarget != null && ToolModel.ChangedParams.ContainsAtLeastOne(ToolModel.SelectedTarget.Name, _updateParamNames) && ((FastReferenceSettingPageModel)this.Model).FastReferenceModeOptionsIndex == FastReferenceModeEnum.AsIs)
                        _canUpdate = (ToolModel.SelectedTarget != null && ToolModel.SelectedTarget.Connected);
                    else
                        _canUpdate = false;
                }
                catch (Exception ex)
                {
                    Log.Error("Exception ", ex);
                }
            }));
        }
        private delegate void VoidDelegate();
        #endregion

        #endregion

    }
}
