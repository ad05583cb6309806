/*
 * Reconnects a Maestro after configuration. It drops the connection, connects again, applies the
 * working mode, and then checks the download status. Each step runs only if the connection is
 * still up after the one before it. The elapsed time is logged on every exit path.
 */
using SyreLio.Core.Base.Utils;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.Workspace.Action
{
    using Common.Logging;

    /// <summary>
    /// disconnects and reconnects the maestro target, sets its working mode and checks its download status
    /// </summary>
    public class ConnectMaestroAfterConfigAction : MaestroTargetAction
    {
        /// <summary>
        /// One working-mode action is created per instance of this action and reused on each
        /// Execute.
        /// </summary>
        private MaestroSetWorkingModeAction setWorkingModeAction = new MaestroSetWorkingModeAction();
        private static readonly ILog Log = LogManager.GetLogger(typeof(ConnectMaestroAfterConfigAction));
        public override void Execute(Target.Model.TargetModel param)
        {
            var startTime = System.DateTime.Now;
            try
            {

                Log.Info(string.Format("Execute on ConnectGmasAfterConfigAction"));
                MaestroTargetModel maestro = param as MaestroTargetModel;
                if (maestro == null)
                {
                    Log.Error("Target is null or is not a maestro target");
                    return;
                }
                // The disconnect comes first, so the new connection starts fresh, not on top of
                // the old one.
                maestro.Disconnect();
                // A false result from Connect is only logged. The user message is shown only when
                // Connect succeeds but the target still reports not connected.
                if (!maestro.Connect())
                {
                    Log.Error(string.Format("GetCommuncation returned False"));
                    return;
                }
                //if we're still not connected after a connection attempt, show an error message
                if (!maestro.Connected)
                {
                    ErrorDidnotConnect(maestro);
                    return;
                }
                setWorkingModeAction.Execute(maestro);
                // The working-mode step can leave the Maestro disconnected. In that case the
                // download status is not checked.
                if (!maestro.Connected)
                {
                    return;
                }
                maestro.CheckDownloadStatus();
            }
            finally
            {
                TimeHelper.LogDuration(Log, "ConnectMaestroAfterConfigAction", startTime);
            }
        }
    }
}
