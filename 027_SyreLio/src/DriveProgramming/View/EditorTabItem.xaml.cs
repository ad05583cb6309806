using System.Linq;
using System.Windows.Controls;
using SyreLio.DriveProgramming.Model;
using SyreLio.DriveProgramming.Model.Interface;
using Avelon = SyreLio.DriveProgramming.Editing.Avelon;

namespace SyreLio.DriveProgramming.View
{
    /// <summary>
    /// One program editor tab: the editor that shows one open file. Closing goes through the
    /// program tabs model, whose removal event makes the view close the tab itself.
    /// </summary>
    public partial class EditorTabItem : TabItem, IProgramEditorModelContainer
    {
        private readonly ProgramTabsModel _programTabsModel;

        public EditorTabItem(IProgramEditorModel programEditorModel, ProgramTabsModel programTabsModel)
        {
            InitializeComponent();
            ProgramEditorModel = programEditorModel;
            _programTabsModel = programTabsModel;
            Header = programEditorModel.FileName;
        }

        public IProgramEditorModel ProgramEditorModel { get; private set; }

        public Avelon.Editor Editor
        {
            get { return editor; }
        }

        public void Close()
        {
            if (_programTabsModel != null)
            {
                _programTabsModel.RemoveFile(ProgramEditorModel.FilePath);
            }
        }

        public void CloseAllButThis()
        {
            if (_programTabsModel != null)
            {
                foreach (IProgramEditorModel model in _programTabsModel.EditorModelMap.Keys.ToList())
                {
                    if (model != ProgramEditorModel)
                    {
                        _programTabsModel.RemoveFile(model.FilePath);
                    }
                }
            }
        }

        public void CloseAll()
        {
            if (_programTabsModel != null)
            {
                _programTabsModel.RemoveAll();
            }
        }
    }
}
