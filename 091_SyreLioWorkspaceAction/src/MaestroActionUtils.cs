namespace SyreLio.Workspace.Action
{
    using Common.Logging;
    using Core.Messages;
    using Main.Model;
    using ErrorProcessing;

    public class MaestroActionUtils
    {       
        /// <summary>
        /// The log
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof (MaestroActionUtils));

        /// <summary>
        /// Logs the failure and posts error 5 from the shared ErrorMessage table to the workspace
        /// message list for the named target.
        /// </summary>
        internal static void ErrorDidnotConnect(string targetName)
        {
            log.Error(string.Format("Could not connect to target {0}", targetName));
            MainModel.Instance.Workspace.InvokeNewMessage(new ErrorMessage(MainModel.Instance.Workspace, string.Format(Properties.Resources.WithFormat, ErrorMessage.Errors[ 5 ], targetName), 5));
        }

    }

}
