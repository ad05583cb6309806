/*
 * View model for the settling window group page. The constructor sets the SettlingWindow ID. While
 * model events are registered, each parameter name and value the model reports is forwarded to
 * SafelyUpdateParamByFullName. TypePage reports Group.
 */
using Common.Logging;
using SyreLio.Controller.Command;

namespace SyreLio.GmasConfigurator.ViewModel
{
    /// <summary>
    ///  Use this class to define Settling Window Group pages in Gmas Group.
    /// </summary>
    public class SettlingWindowGroupPageVM : GmasConfiguratorPageVM
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SettlingWindowGroupPageVM));
        public SettlingWindowGroupPageVM()
        {
            ID = GmasConfiguratorPageModelID.SettlingWindow;
        }

        #region Override methods

        protected override void RegisterModelEvents()
        {
            _model.ParameterChanged += Model_ParameterChanged;
        }

        protected override void UnRegisterModelEvents()
        {
            // Removes the handler added in RegisterModelEvents, so this model's changes stop
            // reaching the page.
            _model.ParameterChanged -= Model_ParameterChanged;
        }


        #endregion


        #region Event Handlers

         private void Model_ParameterChanged(string changedParamName, object value)
        {
            // The name and value are passed on unchanged.
            SafelyUpdateParamByFullName(changedParamName, value);
        }
        #endregion

        #region Methods
        #endregion

        #region Interface Methods
        public override TypePageEnum TypePage()
        {
            return TypePageEnum.Group;
        }
        #endregion
    }
}
