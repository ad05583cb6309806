/*
 * View model for the settling-window page. It assigns the page ID in the constructor and, once the
 * base class registers model events, passes each ParameterChanged notification from its page model
 * unchanged to SafelyUpdateParamByFullName. UnRegisterModelEvents detaches that handler; this
 * works even though a fresh delegate instance is built, because delegates compare by target and
 * method.
 */
using System.Runtime.CompilerServices;
using Common.Logging;
using SyreLio.Controller.Command;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SyreLio.GmasConfigurator.Model;
using SyreLio.GmasConfigurator.ViewModel.Model;
using SyreLio.GmasConfigurator.ViewModel.Properties;

namespace SyreLio.GmasConfigurator.ViewModel
{
    public class SettlingWindowPageVM : GmasConfiguratorPageVM
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SettlingWindowPageVM));

        #region public members


        public SettlingWindowPageVM()
        {
            ID = GmasConfiguratorPageModelID.SettlingWindow;
        }


        #endregion  


        #region Register model events

        protected override void RegisterModelEvents()
        {
            _model.ParameterChanged += new GmasConfiguratorPageModel.ParameterChangedEventHandler(Model_ParameterChanged);
        }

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
