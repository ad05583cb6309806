/*
 * Shows a file-read error message and reads the network type from a GMAS resources XML file.
 * Unreadable files are reported through the error dispatching service.
 */
using SyreLio.Core.Controls.Properties;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.ErrorProcessing;
using SyreLio.Workspace.Model;
using System.IO;
using System.Windows.Forms;

namespace SyreLio.Core.Controls.Workspace
{
    public class ControlUtility
    {

        public static void CannotReadtheFile(string rcdfileName, string nameControls)
        {
            // The file name ends the first line of the message, and the guidance text follows on
            // the next line.
            string msg = Properties.Resources.CannotreadtheFile + " " + rcdfileName + " \n";

            msg += Properties.Resources.MakePathCorrect;

            MessagePanel.ShowErrorMessagePanel(nameControls, msg, MessageBoxButtons.OK);
        }

        public static string GetGmasType(string path)
        {
            try
            {
                // A missing file returns an empty string without any message. An empty or
                // unparsable file is reported as corrupted before an empty string is returned.
                if (!File.Exists(path))
                {
                    return string.Empty;
                }

                long fileSize = new FileInfo(path).Length;
                if (fileSize == 0)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.TargetSupport, true, "corrupted", path);
                    return string.Empty;
                }

                var gmasResourcesXmlWrapper = new GmasResourcesXmlWrapper();
                try
                {
                    gmasResourcesXmlWrapper.Load(path);
                }
                catch
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.TargetSupport, true, "corrupted", path);
                    return string.Empty;
                }

                // Returns the NET_TYPE global parameter as stored in the file.
                return gmasResourcesXmlWrapper.GetGlobalParams("NET_TYPE");
            }
            catch (System.Exception)
            {
                // Any other failure, such as one from FileInfo or from reading the parameter, is
                // reported as corrupted in the same way.
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.TargetSupport, true, "corrupted", path);
                return string.Empty;
            }
        }
    }
}
