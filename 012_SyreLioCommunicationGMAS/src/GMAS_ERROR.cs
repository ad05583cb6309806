/*
 * Records a GMAS command together with the error ID and status it produced, and offers a static
 * check that accepts a fixed set of commands. Throw reads only the command: for a listed command
 * it returns normally whatever the codes are, and for any other it throws NotImplementedException.
 */
using SyreLio.Communication.Base;
using System;
namespace SyreLio.Communication.GMAS
{
    public class GMAS_ERROR
    {
        /// <summary>
        /// Starts with errorID 0 and status -1; Command keeps the enum's zero value because it is
        /// not assigned here.
        /// </summary>
        public GMAS_ERROR()
        {
            errorID = 0;
            status = -1;
        }
        public GMAS_ERROR(GMASCommands cmd, int err, int stat)
        {
            Command = cmd;
            errorID = err;
            status = stat;
        }
        public GMASCommands Command { get; set; }
        public int errorID { get; set; }
        public int status { get; set; }
        /// <summary>
        /// errorID and status are never read here. A null err throws NullReferenceException when
        /// the switch reads err.Command.
        /// </summary>
        public static void Throw(GMAS_ERROR err)
        {
            switch (err.Command)
            {
                case GMASCommands.InitConnection:
                case GMASCommands.NoCommand:
                case GMASCommands.CloseConnection:
                case GMASCommands.ImportResources:
                case GMASCommands.ExportResources:
                case GMASCommands.GetVersion:
                case GMASCommands.GetAxisByName:
                case GMASCommands.ReadActualPosition:
                case GMASCommands.Power:
                case GMASCommands.BeginRecording:
                case GMASCommands.MoveAbsolute:
                case GMASCommands.ReadStatus:
                case GMASCommands.SetServerIP:
                case GMASCommands.SetVerPath:
                case GMASCommands.DownloadVersion:
                case GMASCommands.ReadRecStatus:
                case GMASCommands.UploadDataHeader:
                case GMASCommands.UploadData:
                case GMASCommands.GetVectorByName:
                case GMASCommands.Home:
                case GMASCommands.StopRecording:
                case GMASCommands.NetworkInfo:
                case GMASCommands.ResetMultiAxis:
                case GMASCommands.GlobalReadBool:
                case GMASCommands.ReadDownloadVersionStatus:
                case GMASCommands.ReceiveCANRawData:
                case GMASCommands.SendCANRawData:
                case GMASCommands.GetAxisByCanId:
                case GMASCommands.SendAndReceiveCANRawData:
                case GMASCommands.MoveRelative:
                case GMASCommands.MoveLinearAbsolute:
                case GMASCommands.MoveLinearRelative:
                case GMASCommands.MoveCircularAbsolute:
                case GMASCommands.MoveAdditive:
                case GMASCommands.MoveVelocity:
                case GMASCommands.Stop:
                    break;
                // Reached by any GMASCommands member not listed above, and by integer values cast
                // to the enum that match no member.
                default:
                    throw new NotImplementedException("Error from Unknown GMAS Command");
            }
        }
    }
}
