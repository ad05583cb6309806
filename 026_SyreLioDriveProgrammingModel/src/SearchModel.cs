using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Collections;
using SyreLio.Core.XML;
using SyreLio.DriveProgramming.Model.Interface;
using Common.Logging;

namespace SyreLio.DriveProgramming.Model
{
	/// <summary>
	/// Represents the search area settings of the Control Center
	/// </summary>
	[Serializable]
	public class SearchModel : ObservableObject
	{
		#region Fields
		private SearchResult _SelectedSerchResult;
		private ObservableCollection<SearchResult> _resultList;
		private List<string> _searchIn;
		private SerializableList<string> _historyList;
		private string _current;
		private bool _case;
		private bool _searchInFile;
		private int _searchArea;
		private string _searchDirectory;
		private string _storePath;
		#endregion

		#region Events
		public delegate void SearchStarted(SearchModel model);
		/// <summary>
		/// Access to this event triggers when a search is started and provides
		/// the current model as a parameter
		/// </summary>
		public event SearchStarted OnSearchStarted;

		public delegate void SearchFinished(SearchModel model);
		/// <summary>
		/// Access to this event triggers when a search is finished and provides
		/// the current model as a parameter
		/// </summary>
		public event SearchFinished OnSearchFinished;
		#endregion

		#region Members
		/// <summary>
		/// Returns the currently selected search result
		/// </summary>
		[XmlIgnore]
		public SearchResult SelectedSerchResult
		{
			get
			{
				return _SelectedSerchResult;
			}
			set
			{
				_SelectedSerchResult = value;
				this.RaisePropertyChanged("SelectedSerchResult");
			}
		}
		#endregion

		#region Load Events
		public delegate void SearchLoaded(SearchModel model);
		/// <summary>
		/// Access to this event triggers when a search is loaded and provides
		/// the current model as a parameter
		/// </summary>
		private event SearchLoaded OnSearchLoaded;
		/// <summary>
		/// Subscribe to the search load event
		/// </summary>
		/// <param name="delegatFunc">method to trigger when this event is fired</param>
		public void SubscribeToLoadEvent(SearchLoaded delegatFunc)
		{
			// Only the first subscriber is kept: while any handler is attached, later calls are
			// ignored, so a second view never receives the load event.
			if (OnSearchLoaded != null) return;
			OnSearchLoaded += delegatFunc;
		}
		public void UnSubscribeToLoadEvent(SearchLoaded delegatFunc)
		{
			if (OnSearchLoaded == null) return;
			OnSearchLoaded -= delegatFunc;
		}
		public void CallLoadEvent()
		{
			if (OnSearchLoaded != null)
				OnSearchLoaded(this);
		}
		#endregion //Load Events

		#region Accessors


		/// <summary>
		/// The result of a search is stored here
		/// </summary>
		[XmlIgnore]
		public ObservableCollection<SearchResult> ResultList
		{
			get
			{
				return _resultList;
			}
		}

        

		/// <summary>
		/// Contains the types of file to search inside
		/// </summary>
		[XmlIgnore]
		public List<string> SearchIn
		{
			get
			{
				return _searchIn;
			}
			set
			{
				_searchIn = value;
			}
		}

		/// <summary>
		/// Contains the previous searches
		/// </summary>
		[XmlElement]
		public SerializableList<string> History
		{
			get
			{
				return _historyList;
			}
			set
			{
			    _historyList = value;
			}
		}

		/// <summary>
		/// Returns an observable collection of the history list
		/// required for binding to the GUI
		/// </summary>
		[XmlIgnore]
		public ObservableCollection<string> SearchHistory
		{
			get
			{
				// A new collection is built on every read. Binding must therefore be refreshed by
				// the SearchHistory property change, not by collection events.
				return new ObservableCollection<string>(_historyList);
			}
		}
		/// <summary>
		/// To set the current find string
		/// </summary>
		[XmlIgnore]
		public string CurrentSearch
		{
			get
			{
				return _current;
			}
			set
			{
				_current = value;
				//check for contents
				if (!String.IsNullOrEmpty(_current))
				{
					// Empty entries can come from loaded profiles or XML. They are cleared here so
					// the history list shows no blank rows.
					while (_historyList.Contains(""))
						_historyList.Remove("");										//remove empty strings from history list

					// Removing every copy of the term before inserting it keeps the history free
					// of duplicates, with the most recent term first. For example, "b" on
					// ["a","b","c"] gives ["b","a","c"].
					while(_historyList.Contains(value))
						_historyList.Remove(value);

					_historyList.Remove("");										//remove empty strings from history list
					_historyList.Insert(0, _current);								//on first postion		

					IsDirty = true;
					this.RaisePropertyChanged("SearchHistory");						//signal new search history
				}
				this.RaisePropertyChanged("CurrentSearch");
			}
		}
		
		/// <summary>
		/// Returns if a case sensitive search should be performed
		/// </summary>
		[XmlAttribute]
		public bool CaseSensitive
		{
			get
			{
				return _case;
			}
			set
			{
				_case = value;
			}
		}

		/// <summary>
		/// Returns if the whole project or only the current file should be searched
		/// </summary>
		[XmlAttribute]
		public bool SearchInOne
		{
			get
			{
				return _searchInFile;
			}
			set
			{
				_searchInFile = value;
			}
		}

		/// <summary>
		/// Selects what to search in
		/// project or file
		/// </summary>
		[XmlAttribute]
		public int SearchArea
		{
			get
			{
				return _searchArea;
			}
			set
			{
				_searchArea = value;
			}
		}
        
		/// <summary>
		/// Indicated, if the current entry has unsaved modifications.
		/// </summary>
		public bool IsDirty { get; set; }
        private readonly XmlWriterSettings settings = new XmlWriterSettings();
		#endregion
        #region C'Tors
        /// <summary>
        /// Default Constructor
        /// </summary>
        public SearchModel()
        {
            settings.Indent = true;
            // Entitize keeps newlines inside history entries when they are written as XML.
            settings.NewLineHandling = NewLineHandling.Entitize;
            settings.NewLineOnAttributes = true;
            settings.OmitXmlDeclaration = true;
            _case = false;
            _searchInFile = true;
            _historyList = new SerializableList<string>();
            _searchIn = new List<string>();
            string localAppData = GetLocation();
            _searchDirectory = Path.Combine(localAppData, @"SearchArea\");
            if (!Directory.Exists(_searchDirectory))
            {
                Directory.CreateDirectory(_searchDirectory);
            }
            IsDirty = false;
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Static method to return the default configuration location
        /// </summary>
        /// <returns></returns>
        private static string GetLocation()
        {
            string result = String.Empty;
            string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // Returns an empty string when no local app data folder is available. The search
            // folder then resolves relative to the working directory.
            if (localAppData == null) return result;
            DirectoryInfo info = new DirectoryInfo(localAppData);
            if (info != null)
                result = Path.Combine(info.FullName, @"SyreLio\Application Studio\");
            return result;
        }

        /// <summary>
        /// Do a search and fill the list
        /// </summary>
        public bool Search(DriveUPtoolModel toolModel)
        {
            // A search needs a term and at least one file. Otherwise no events are raised and the
            // previous results remain.
            if (String.IsNullOrEmpty(_current) || _searchIn == null || _searchIn.Count == 0) return false;

            //event a search operation is started
            if (OnSearchStarted != null)
                OnSearchStarted(this);

            if (_resultList == null)
                _resultList = new ObservableCollection<SearchResult>();
            else
                _resultList.Clear();

            foreach (string file in _searchIn)
            {
                // A file that cannot be read (locked, or removed since listing) is skipped so that
                // the other files are still searched.
                try
                {
                    SearchInFile(file, toolModel);
                }
                catch
                {
                    continue;
                }
            }
            // A placeholder entry with an empty file name and line 0 stands in for "no hits", so
            // the result list is never empty after a search.
            if (_resultList.Count == 0)
            {
                _resultList.Add( new SearchResult(string.Empty, 0, 0, String.Format("String not found \'{0}\'", CurrentSearch)));
            }
            // Every search empties the SearchArea folder under local app data, deleting all files
            // in it, whether or not this model wrote them.
            foreach (string file in Directory.EnumerateFiles(_searchDirectory))
            {
                File.Delete(file);
            }
            //event a search operation is finished
            if (OnSearchFinished != null)
                OnSearchFinished(this);
            this.RaisePropertyChanged("ResultList");
            return true;
        }

        /// <summary>
        /// Searches in one given file
        /// </summary>
        private void SearchInFile(string file, DriveUPtoolModel toolModel)
        {
            if (!File.Exists(file))
            {
                return;
            }
            // Line numbers are 1-based and columns are 0-based, because the column comes straight
            // from IndexOf.
            uint lineCount = 1;

            //search also still in temporarily opened files
            if (toolModel != null)
            {
                List<string> editedinRam = new List<string>();
                IProgramEditorModel opened = toolModel.GetProgramEditorModel(file);
                string line;
                if (opened == null)
                {
                    using (TextReader reader = new StreamReader(file))
                    {
                        while ((line = reader.ReadLine()) != null)
                        {
                            editedinRam.Add(line);
                        }
                        reader.Close();
                    }

                }
                else
                {
                    // Open editor buffers are split on '\n' only, so a "\r\n" file keeps a
                    // trailing '\r' on each line. Line numbers still match the disk read, because
                    // one buffer line is produced per text line.
                    editedinRam.AddRange(opened.EditorContent.Split('\n'));
                }

                int lastStrIndex;
                lineCount = 1;
                // Ordinal comparison avoids culture-specific matching. A case-insensitive search
                // also uses the ordinal rules.
                StringComparison caseSensitive = (CaseSensitive) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
                foreach (string thisLine in editedinRam)
                {
                    //at line index zero
                    lastStrIndex = thisLine.IndexOf(CurrentSearch, 0, caseSensitive);
                    if (lastStrIndex != -1)
                    {
                        _resultList.Add(new SearchResult(file, lineCount, (uint)lastStrIndex, thisLine));
                    }
                    ++lineCount;
                }
            }
        }
        #region Serializing helpers
        /// <summary>
        /// Saves the file location for the serialization
        /// </summary>
        [XmlIgnore]
        public string StorePath
        {
            get
            {
                return _storePath;
            }
            set
            {
                var fi = new FileInfo(value);
                // The FileInfo attribute test treats an existing directory as a folder to put the
                // file in. Any other path uses its parent directory. The file name is always the
                // full type name plus ".xml".
                if ((fi.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    _storePath = Path.Combine( value, this.GetType().ToString() + ".xml");

                }
                else
                {
                    _storePath = Path.Combine( Path.GetDirectoryName(value), this.GetType().ToString() + ".xml");
                }
            }
        }
            
        private void CopyFrom(SearchModel model)
        {
            CaseSensitive = model.CaseSensitive;
            History = model.History;
            SearchArea = model.SearchArea;
        }
                
        /// <summary>
        /// Loads the seachresult-model from a file
        /// </summary>
        /// <param name="storePath"></param>
        /// <param name="toolModel"></param>
        /// <returns></returns>
        public SearchModel LoadModel(string storePath, DriveUPtoolModel toolModel)
        {
            if (!File.Exists(storePath))
                return null;
            // Setting StorePath here also points this instance at the same file that is loaded
            // below.
            StorePath = storePath;
            SearchModel model = new SearchModel();
            //set my store path
            model.StorePath = storePath;
            //get the filename
            string retr = model.StorePath;
            if (File.Exists(retr))
            {
                using (XmlReader reader = XmlReader.Create(retr))
                {
                    try
                    {
                        //deserialize the search model
                        XmlSerializer ser = new XmlSerializer(typeof(SearchModel));
                        // Deserialization builds a new SearchModel, so its constructor runs again.
                        // Only CaseSensitive, History and SearchArea are then copied into this
                        // instance.
                        model = (SearchModel)ser.Deserialize(reader);
                        CopyFrom(model);
                    }
                    catch
                    {

                    }
                    reader.Close();
                }
                //event the deserialization
                //raise the load event with this class attached so we can copy our values
                if (OnSearchLoaded != null)
                    OnSearchLoaded(this);

                //delete the old serialization with the old attribute values
                if (!string.IsNullOrEmpty(retr) && File.Exists(retr))
                    File.Delete(retr);
            }
            // Returns the deserialized model, or a fresh default one if deserialization failed.
            // Returns null only when the file does not exist.
            return model;
        }

        /// <summary>
        /// Stores the model for next loading
        /// </summary>
        public bool SaveModel()
        {
            // Only a change to CurrentSearch sets IsDirty. Changes to CaseSensitive, SearchInOne
            // or SearchArea alone are not written.
            if (IsDirty)
            {
                XmlSerializer xser = new XmlSerializer(typeof(SearchModel));
                // StorePath must have been set before saving, or XmlWriter.Create receives null.
                using (XmlWriter writer = XmlWriter.Create(StorePath, settings))
                {
                    xser.Serialize(writer, this);
                    writer.Close();
                }
                IsDirty = false;
            }
            return true;
        }
        #endregion

        #endregion
        #region Profile-file related function

        internal void Load(XElement searchModelElement)
        {
            if (searchModelElement == null)
                return;

            // A missing attribute keeps the current value as its default.
            CaseSensitive = searchModelElement.GetAttributeValue<bool>("CaseSensitive", CaseSensitive);
            SearchInOne = searchModelElement.GetAttributeValue<bool>("SearchInOne", SearchInOne);
            SearchArea = searchModelElement.GetAttributeValue<int>("SearchArea", SearchArea);

            var history = searchModelElement.Element("History");
            if (history != null)
            {
                foreach (var item in history.Elements("Item"))
                {
                    // Items are appended to the existing history, not replacing it. Loading the
                    // same profile twice duplicates the entries.
                    History.Add(item.Value);
                }
            }

            // raise the load event with this class attached so we can copy our values
            if (OnSearchLoaded != null)
                OnSearchLoaded(this);
        }

        /// <summary>
        /// Writes the same attribute and element names that Load reads, so a profile round-trips
        /// through these two methods.
        /// </summary>
        internal XElement GenerateElement()
        {
            XElement element = new XElement("SearchModel");
            element.Add(new XAttribute("CaseSensitive", CaseSensitive));
            element.Add(new XAttribute("SearchInOne", SearchInOne));
            element.Add(new XAttribute("SearchArea", SearchArea));
            // the history
            XElement history = new XElement("History");
            foreach (string s in History)
            {
                history.Add(new XElement("Item", s));
            }
            element.Add(history);

            return element;
        }
        #endregion //Profile-file related function

    }
}
