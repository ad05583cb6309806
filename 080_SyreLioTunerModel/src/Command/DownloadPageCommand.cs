using System;
using System.Linq;
using System.Text.RegularExpressions;
using SyreLio.Tuner.Model;

namespace SyreLio.Tuner.Command
{
    /// <summary>
    /// Writes every parameter of the tool's current page to its drive, changed or not, each with
    /// the value the tool holds for it; the page's own changes count as applied afterwards.
    /// </summary>
    public class DownloadPageCommand : ForceDownloadCommand
    {
        /// <summary>
        /// The sensor type of a socket, CA[41] to CA[44] for sockets 1 to 4.
        /// </summary>
        private static readonly Regex SocketParam = new Regex(@"^CA\[4[1-4]\]$");

        /// <summary>
        /// True for pages whose sockets must start afresh: the socket sensor types among the
        /// page's parameters are written 0 before the download, so the drive sees them change.
        /// </summary>
        protected virtual bool NeedResetSocketParams
        {
            get { return false; }
        }

        protected override bool CanDownload()
        {
            return base.CanDownload() && ToolModel.CurrentParametersPage != null
                && ToolModel.CurrentParametersPage.ParamsNames != null;
        }

        protected override void HandleChangedParams()
        {
            ParamsToDownload.AddRange(ToolModel.CurrentParametersPage.ParamsNames.Distinct());
        }

        protected override void ForceDownload()
        {
            if (NeedResetSocketParams)
            {
                foreach (string name in ParamsToDownload.Where(name => SocketParam.IsMatch(name)))
                {
                    ToolModel.SendParamCheckErr(name, 0, true);
                }
            }

            base.ForceDownload();
            ToolModel.Apply();
        }
    }
}
