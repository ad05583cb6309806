/*
 * Holds the direct reference command settings: a numerator and denominator written to CA[14] and
 * CA[15], and an injection point written to ZI[12]. Each setter acts only when the value changes,
 * raising OnPropertyChanged and then OnParameterChanged with the register name. Before an
 * injection point change is applied, it is offered to InjectionPointChanging subscribers, who can
 * veto it through InjectionPointChangingEventArgs.Cancel.
 */
namespace SyreLio.ApplicationTools.Model.ExternalReference
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using SyreLio.Core.Resources.Properties;
    using SyreLio.Tuner.Model;
    using SyreLio.Tuner.Model.Validation;

    public class DirectReferenceCommandPageModel : ApplicationToolsBaseModel
    {        
        public ParametersToolModelWithPages ToolModel
        {
            get
            {
                return _toolModel;
            }
            set
            {
                _toolModel = value;
            }
        }

        public event EventHandler<InjectionPointChangingEventArgs> InjectionPointChanging;

        public const string Numerator_PARAM = "Numerator";

        /// <summary>
        /// PTP CA[14] register
        /// </summary>
        [Param("CA[14]")]
        [Range(0, Int32.MaxValue, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "RangeValidationErrorFrom_DA")]
        public int Numerator
        {
            get
            {
                return _numerator;
            }
            set
            {
                // Stored and sent without checking the Range attributes; out-of-range values are
                // only reported through validation.
                if (_numerator != value)
                {
                    _numerator = value;
                    this.OnPropertyChanged(Numerator_PARAM, true);
                    OnParameterChanged("CA[14]", _numerator);
                }
            }
        }

        public const string Denominator_PARAM = "Denominator";

        /// <summary>
        /// PTP CA[15] register        
        /// </summary>
        [Param("CA[15]")]
        [Range(0, 30, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "RangeValidationErrorDA")]
        public int Denominator
        {
            get
            {
                return _denominator;
            }
            set
            {
                if (_denominator != value)
                {
                    _denominator = value;
                    this.OnPropertyChanged(Denominator_PARAM, true);
                    OnParameterChanged("CA[15]", _denominator);
                }
            }
        }

        public const string InjectionPoint_PARAM = "InjectionPoint";

        public InjectionPoint InjectionPoint
        {
            get
            {
                return _injectionPoint;
            }
            set
            {
                // The equality check comes first, so subscribers are asked only about real
                // changes. A veto leaves the old value in place, with no notification and nothing
                // sent.
                if (_injectionPoint != value && OnInjectionPointChanging(value))
                {
                    _injectionPoint = value;
                    this.OnPropertyChanged(InjectionPoint_PARAM, true);                    
                    OnParameterChanged("ZI[12]", (int)_injectionPoint);
                }
            }
        }

        /// <summary>
        /// Returns true when there are no subscribers. Otherwise every subscriber receives the same
        /// args object in turn, so whatever Cancel holds after the last handler decides the result.
        /// </summary>
        private bool OnInjectionPointChanging(InjectionPoint newInjectionPoint)
        {
            if (InjectionPointChanging != null)
            {
                var args = new InjectionPointChangingEventArgs() { NewInjectionPoint = newInjectionPoint };
                InjectionPointChanging(this, args);
                return !args.Cancel;
            }

            return true;
        }
                
        #region Private Members
        private ParametersToolModelWithPages _toolModel;          
        private int _numerator;
        private int _denominator;        
        private InjectionPoint _injectionPoint;
        #endregion
    }

    public class InjectionPointChangingEventArgs : EventArgs
    {        
        /// <summary>
        /// The proposed value; the property still holds the old one while handlers run.
        /// </summary>
        public InjectionPoint NewInjectionPoint { get;set; }

        /// <summary>
        /// Starts false; a handler sets it to true to reject the change.
        /// </summary>
        public Boolean Cancel { get; set; }
    }
}
