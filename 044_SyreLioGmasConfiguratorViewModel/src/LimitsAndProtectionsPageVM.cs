/*
 * View model for the limits-and-protections page. It sets the page ID and passes every
 * ParameterChanged notification from its page model to SafelyUpdateParamByFullName. It subscribes
 * and unsubscribes through the base class's register hooks.
 */
using SyreLio.Controller.Command;
using SyreLio.GmasConfigurator.ViewModel.Model;
using GalaSoft.MvvmLight.Command;
using Common.Logging;

namespace SyreLio.GmasConfigurator.ViewModel
{
    public class LimitsAndProtectionsPageVM : GmasConfiguratorPageVM
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(LimitsAndProtectionsPageVM));

        #region Construction & Disptach
        public LimitsAndProtectionsPageVM()
        {
            ID = GmasConfiguratorPageModelID.LimitsAndProtections;    
        }

        #endregion

        #region Register model events

        protected override void RegisterModelEvents()
        {
            _model.ParameterChanged += new GmasConfiguratorPageModel.ParameterChangedEventHandler(Model_ParameterChanged);
        }

        /// <summary>
        /// Removal matches the subscription because delegates compare by target and method, even
        /// though a new instance is created here.
        /// </summary>
        protected override void UnRegisterModelEvents()
        {
            _model.ParameterChanged -= new GmasConfiguratorPageModel.ParameterChangedEventHandler(Model_ParameterChanged);
        }

        void Model_ParameterChanged(string changedParamName, object value)
        {
            SafelyUpdateParamByFullName(changedParamName, value);
        }

        #endregion
    }

}
