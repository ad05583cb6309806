using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Core.Base.Interfaces;
using SyreLio.DriveProgramming.Model.Interface;

namespace SyreLio.DriveProgramming.Model
{
    /// <summary>
    /// Open program files and the editor that shows each: key is the file's model, value the view's
    /// editor (null until the view gives one). IsChanged tells readers that keys came or went.
    /// </summary>
    public class EditorModelMap : Dictionary<IProgramEditorModel, IEditor>
    {
        public bool IsChanged { get; set; }

        public IEditor GetEditor(IProgramEditorModel model)
        {
            IEditor editor;
            if (model != null && TryGetValue(model, out editor))
                return editor;
            return null;
        }

        public void SetEditor(IProgramEditorModel model, IEditor editor)
        {
            this[model] = editor;
            IsChanged = true;
        }
    }

    /// <summary>
    /// The program tabs: which files are open (each with its editor model) and which one is on
    /// top.
    /// </summary>
    public class ProgramTabsModel
    {
        public delegate void TopFileChangeHandler(string path);
        public delegate void ProgramTabsModelLoaded(ProgramTabsModel model);
        public delegate void FileChangeHandler(IProgramEditorModel model);

        private readonly EditorModelMap _editorModelMap = new EditorModelMap();
        private string _topFile;

        public event TopFileChangeHandler OnTopFileChanging;
        public event TopFileChangeHandler OnTopFileChanged;
        public event ProgramTabsModelLoaded OnProgramTabsModelLoaded;
        public event FileChangeHandler OnFileAdded;
        public event FileChangeHandler OnFileRemoved;

        public EditorModelMap EditorModelMap
        {
            get { return _editorModelMap; }
        }

        public string TopFile
        {
            get { return _topFile; }
            set
            {
                if (_topFile == value) return;
                if (OnTopFileChanging != null) OnTopFileChanging(_topFile);
                _topFile = value;
                if (OnTopFileChanged != null) OnTopFileChanged(_topFile);
            }
        }

        public IProgramEditorModel GetEditorModel(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            return _editorModelMap.Keys.FirstOrDefault(k => k != null && string.Equals(k.FilePath, path, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Opens the file (once) and puts it on top.
        /// </summary>
        public IProgramEditorModel AddFile(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            IProgramEditorModel model = GetEditorModel(path);
            if (model == null)
            {
                model = new ProgramEditorModel(path);
                _editorModelMap.Add(model, null);
                _editorModelMap.IsChanged = true;
                if (OnFileAdded != null) OnFileAdded(model);
            }
            TopFile = path;
            return model;
        }

        /// <summary>
        /// Closes the file; when it was on top, the last file still open goes on top.
        /// </summary>
        public bool RemoveFile(string path)
        {
            IProgramEditorModel model = GetEditorModel(path);
            if (model == null)
                return false;
            _editorModelMap.Remove(model);
            _editorModelMap.IsChanged = true;
            if (OnFileRemoved != null) OnFileRemoved(model);
            if (string.Equals(_topFile, model.FilePath, StringComparison.OrdinalIgnoreCase))
            {
                IProgramEditorModel last = _editorModelMap.Keys.LastOrDefault();
                TopFile = last != null ? last.FilePath : null;
            }
            return true;
        }

        public void RemoveAll()
        {
            foreach (IProgramEditorModel model in _editorModelMap.Keys.ToList())
            {
                _editorModelMap.Remove(model);
                if (OnFileRemoved != null) OnFileRemoved(model);
            }
            _editorModelMap.IsChanged = true;
            TopFile = null;
        }

        /// <summary>
        /// Tells listeners the set of open files was restored, so the view opens a tab for each.
        /// </summary>
        public void InvokeLoaded()
        {
            if (OnProgramTabsModelLoaded != null)
                OnProgramTabsModelLoaded(this);
        }
    }
}
