using System.IO;
using System.Windows.Forms;
using SyreLio.Controller.Action;
using SyreLio.Tools.Action.Properties;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.MultiAxesMotion;

namespace SyreLio.Tools.Action
{
    /// <summary>
    /// Asks for a file name and raises the save event. The chosen folder is remembered.
    /// </summary>
    public class DriveSaveMultiAxisMotionAction : IActionBaseExt<IToolModel>
    {
        #region Fields

        /// <summary>
        /// The file dialog
        /// </summary>
        private SaveFileDialog fileDialog = new SaveFileDialog();

        #endregion

        /// <summary>
        /// Executes this instance.
        /// </summary>
        public void Execute(IToolModel param)
        {
            var model = param as DriveMultiAxesMotionToolModel;
            fileDialog.Filter = Resource.MultiAxesFilter;
            if (model == null)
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
                model.RaiseSaveStateEvent(fileDialog.FileName);
                model.SettingsModel.LoadSavePath = Path.GetDirectoryName(fileDialog.FileName);
            }
        }

        public void Execute()
        {
        }
    }
}
