using System.IO;
using System.Text;
using SyreLio.DriveProgramming.Model.Interface;

namespace SyreLio.DriveProgramming.Model
{
    /// <summary>
    /// The model of one program file open in a tab: its path, the text as edited, caret place and
    /// the edit state the editor reports (read only, can undo/redo/cut/copy, changed). The text is
    /// read from the file when the model is made and written back by Save.
    /// </summary>
    public class ProgramEditorModel : IProgramEditorModel
    {
        private bool _isReadOnly;
        private bool _canUndo;
        private bool _canRedo;
        private int _currentLine;
        private string _editorContent;
        private DriveProjectModel _activeProject;

        public event IsReadOnlyChangedHandler IsReadOnlyChangedEvent;
        public event IsReadOnlyChangedHandler IsCanUndoChangedEvent;
        public event IsReadOnlyChangedHandler IsCanRedoChangedEvent;
        public event IsReadOnlyChangedHandler IsTextChangedEvent;
        public event EditorModelChangeHandler CurrentLineChangeEvent;

        public ProgramEditorModel(string filePath)
        {
            FilePath = filePath;
            _currentLine = 1;
            _editorContent = File.Exists(filePath) ? File.ReadAllText(filePath) : string.Empty;
        }

        public string FilePath { get; private set; }

        public string FileName
        {
            get { return Path.GetFileName(FilePath); }
        }

        /// <summary>
        /// Writes the text to the file and clears IsChanged. False when the file can't be written.
        /// </summary>
        public bool Save()
        {
            try
            {
                File.WriteAllText(FilePath, _editorContent ?? string.Empty);
            }
            catch (IOException)
            {
                return false;
            }
            catch (System.UnauthorizedAccessException)
            {
                return false;
            }
            IsChanged = false;
            return true;
        }

        public void SaveAscii()
        {
            File.WriteAllText(FilePath, _editorContent ?? string.Empty, Encoding.ASCII);
            IsChanged = false;
        }

        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            set
            {
                if (_isReadOnly == value) return;
                _isReadOnly = value;
                if (IsReadOnlyChangedEvent != null) IsReadOnlyChangedEvent(this);
            }
        }

        public int CurrentLine
        {
            get { return _currentLine; }
            set
            {
                if (_currentLine == value) return;
                _currentLine = value;
                if (CurrentLineChangeEvent != null) CurrentLineChangeEvent(this);
            }
        }

        public int CurrentColumn { get; set; }

        public bool CanCut { get; set; }

        public bool CanCopy { get; set; }

        public bool CanRedo
        {
            get { return _canRedo; }
            set
            {
                if (_canRedo == value) return;
                _canRedo = value;
                if (IsCanRedoChangedEvent != null) IsCanRedoChangedEvent(this);
            }
        }

        public bool CanUndo
        {
            get { return _canUndo; }
            set
            {
                if (_canUndo == value) return;
                _canUndo = value;
                if (IsCanUndoChangedEvent != null) IsCanUndoChangedEvent(this);
            }
        }

        /// <summary>
        /// Setting a different text marks the model changed and raises IsTextChangedEvent.
        /// </summary>
        public string EditorContent
        {
            get { return _editorContent; }
            set
            {
                if (_editorContent == value) return;
                _editorContent = value;
                IsChanged = true;
                if (IsTextChangedEvent != null) IsTextChangedEvent(this);
            }
        }

        public bool IsChanged { get; set; }

        public bool IsRegistered { get; set; }

        public void SetCaret(int line, int column)
        {
            CurrentColumn = column;
            CurrentLine = line;
        }

        public DriveProjectModel ActiveProject
        {
            get { return _activeProject; }
        }

        public void SetActiveProject(DriveProjectModel project)
        {
            _activeProject = project;
        }

        /// <summary>
        /// Forgets the project only when it is the one set.
        /// </summary>
        public void RemoveActiveProject(DriveProjectModel project)
        {
            if (_activeProject == project)
                _activeProject = null;
        }
    }
}
