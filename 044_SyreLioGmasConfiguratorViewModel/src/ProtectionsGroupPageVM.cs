/*
 * View model for the protections group page. The constructor sets the LimitsAndProtections ID.
 * While model events are registered, each parameter name and value the model reports is forwarded
 * to SafelyUpdateParamByFullName. TypePage reports Group.
 */
using Common.Logging;

namespace SyreLio.GmasConfigurator.ViewModel
{
using SyreLio.Controller.Command;
    /// <summary>
    ///  Use this class to define Protections Group pages in Gmas Group
    /// </summary>
    public class ProtectionsGroupPageVM : GmasConfiguratorPageVM
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ProtectionsGroupPageVM));

        public ProtectionsGroupPageVM()
        {
            ID = GmasConfiguratorPageModelID.LimitsAndProtections;
        }

        #region Override methods

        protected override void RegisterModelEvents()
        {
            _model.ParameterChanged += Model_ParameterChanged;
        }

        /// <summary>
        /// Removes exactly the handler added in RegisterModelEvents, so later changes from this
        /// model are no longer forwarded.
        /// </summary>
        protected override void UnRegisterModelEvents()
        {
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
