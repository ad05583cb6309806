using System.IO;
using System.Windows.Forms;
using SyreLio.Controller.Action;
using SyreLio.Tools.Action.Properties;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.MultiAxesMotion;

namespace SyreLio.Tools.Action
{
    /// <summary>
    /// Asks for a layout file and raises the load event. The chosen folder is remembered for next
    /// time.
    /// </summary>
    public class DriveLoadMultiAxisMotionAction : IActionBaseExt<IToolModel>
    {
        #region Fields

        /// <summary>
        /// The file dialog
        /// </summary>
        private OpenFileDialog fileDialog = new OpenFileDialog();

        #endregion

        /// <summary>
        /// Executes this instance.
        /// </summary>
        public void Execute(IToolModel param)
        {
            var model = param as DriveMultiAxesMotionToolModel;
            fileDialog.Filter = Resource.MulipleAxesFilter;
            // The filter is set before the type check, so it changes even when no dialog opens.
            if(model == null)
            {
                return;
            }

            string path = model.SettingsModel.LoadSavePath;
            if (!string.IsNullOrEmpty(path))
            {
                fileDialog.InitialDirectory = path;
            }

            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                model.RaiseLoadStateEvent(fileDialog.FileName);
                // The directory is stored after the event is raised, so the next dialog opens
                // where this one ended.
                model.SettingsModel.LoadSavePath = Path.GetDirectoryName(fileDialog.FileName);
            }
        }

        public void Execute()
        {
        }
    }
}
