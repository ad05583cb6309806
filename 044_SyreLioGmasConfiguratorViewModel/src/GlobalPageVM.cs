/*
 * View model for the global page. The constructor sets the Global page ID. While its model events
 * are registered, it forwards each changed parameter name and value from the model to
 * SafelyUpdateParamByFullName. TypePage reports it as a Gmas page. RegisterModelEvents and
 * UnRegisterModelEvents should be called in pairs, because registering twice without removing the
 * handler would deliver every change twice.
 */
using Common.Logging;
using SyreLio.Controller.Command;

namespace SyreLio.GmasConfigurator.ViewModel
{
    /// <summary>
    /// Represents the global page Veiw Model.
    /// </summary>
    public class GlobalPageVM : GmasConfiguratorPageVM
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(GlobalPageVM));
        public GlobalPageVM()
        {
            ID = GmasConfiguratorPageModelID.Global;
        }

        #region Override methods

        protected override void RegisterModelEvents()
        {
            _model.ParameterChanged += Model_ParameterChanged;
        }

        protected override void UnRegisterModelEvents()
        {
            _model.ParameterChanged -= Model_ParameterChanged;
        }
        #endregion


        #region Event Handlers

        /// <summary>
        /// The parameter name is passed on unchanged as the full name used for the lookup.
        /// </summary>
        private void Model_ParameterChanged(string changedParamName, object value)
        {
            SafelyUpdateParamByFullName(changedParamName, value);
        }
        #endregion

        #region Methods
        #endregion

        #region Interface Methods
        /// <summary>
        /// The group page view models in this program return Group here instead.
        /// </summary>
        public override TypePageEnum TypePage()
        {
            return TypePageEnum.Gmas;
        }
        #endregion
    }
}
