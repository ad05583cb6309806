using System.IO;
using System.Windows.Forms;
using SyreLio.Controller.Action;
using SyreLio.Tools.Action.Properties;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.MultiAxesMotion;


namespace SyreLio.Tools.Action
{
    /// <summary>
    /// Loads a GMAS layout through the model's LoadFile, then remembers the folder.
    /// </summary>
    public class GmasLoadMultiAxisMotionAction : IActionBaseExt<IToolModel>
    {
        #region Fields

        /// <summary>
        /// The file dialog
        /// </summary>
        private OpenFileDialog fileDialog = new OpenFileDialog();

        /// <summary>
        /// The GMAS multi axis tool model.
        /// </summary>
        private GmasMultiAxesMotionToolModel _toolModel;

        #endregion

        public void Execute(IToolModel param)
        {
            fileDialog.Filter = Resource.MultipleGmasAxesFilter;
            _toolModel = param as GmasMultiAxesMotionToolModel;
            if (_toolModel != null)
            {
                string path = param.SettingsModel.LoadSavePath;
                // The path is used only if that folder still exists; otherwise the dialog opens in
                // its default location.
                if (Directory.Exists(path))
                {
                    fileDialog.InitialDirectory = path;
                }
                if (fileDialog.ShowDialog() == DialogResult.OK)
                {
                    _toolModel.LoadFile(fileDialog.FileName);
                    _toolModel.SettingsModel.LoadSavePath = Path.GetDirectoryName(fileDialog.FileName);
                }
            }
        }

        public void Execute()
        {
        }
    }
}
