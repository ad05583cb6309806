/*
 * Base class for flow-control script commands: it adds a virtual ResetProperties hook, which does
 * nothing unless a subclass overrides it, and holds a logger shared by the class.
 */
using System.Windows.Forms;
using SyreLio.Core.PropertyGrid.PropertyGridModels;

namespace SyreLio.GmasScriptManager.Model.Commands
{
    public class FlowScriptCommand : ScriptCommand
    {
        #region Public Methods

        public virtual void ResetProperties()
        {
        }

        #endregion

        #region Private Static Members

        private static readonly Common.Logging.ILog log = Common.Logging.LogManager.GetLogger(typeof(FlowScriptCommand));

        #endregion
    }
}
