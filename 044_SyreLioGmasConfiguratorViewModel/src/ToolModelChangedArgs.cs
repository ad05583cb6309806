/*
 * Carries the ToolModel that was in use before a tool-model change, supplied at construction and
 * exposed as a public field.
 */
using SyreLio.Tools.Model;

namespace SyreLio.GmasConfigurator.ViewModel
{
    public class ToolModelChangedArgs
    {
        #region Members
        public ToolModel OldModel;
        #endregion Members

        #region C'tor / D'tor
        public ToolModelChangedArgs(ToolModel oldModel)
        {
            OldModel = oldModel;
        }
        #endregion C'tor / D'tor
    }
}
