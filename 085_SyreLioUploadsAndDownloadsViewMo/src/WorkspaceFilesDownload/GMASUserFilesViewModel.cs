/*
 * Lets the user pick user files from category folders on disk and assign them to each target that
 * the workspace returns as a maestro target. WFDViewModel_Init builds Model.GmasList, with one
 * entry per target, and Model.DirectoryList, with one entry per GMASUserDirectoryEnum value,
 * holding the files found under CurrentPath's user files folder. Import copies chosen files into a
 * category folder and lists them. The add and clear commands link files to targets or remove them.
 * SaveModelXML stores each target's files as relative paths, and OpenConfigurationXML resolves
 * them against the same folder, so it needs GmasList built first because it matches entries by
 * target name.
 */
using SyreLio.Controller.Action;
using SyreLio.Core;
using SyreLio.Core.Model;
using SyreLio.Core.UI;
using SyreLio.Core.UI.NotifyDirty;
using SyreLio.Main.Model;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Target.Model;
using SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload;
using SyreLio.UploadsAndDownloads.ViewModel.Properties;
using SyreLio.Workspace.ViewModel;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml.Linq;
using FileAttributes = System.IO.FileAttributes;

namespace SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload
{
	public class GMASUserFilesViewModel : WFDPageVMBase
	{
		/// <summary>
		/// Starts at the user's Personal folder. It is the dialog start folder for the three
		/// categories that have no tool settings model, and it is replaced after an import adds
		/// files.
		/// </summary>
		private string _importPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
		private const string GMAS_USER_FILES_PAGE = "G-MAS_User_Files_Page";
		private const string GMAS_USER_FILES_LIST = "G-MAS_User_Files_List";
		private const string FILE = "File";
		/// <summary>
		/// Used only when writing. On open, every child of the list element is read whatever its
		/// name.
		/// </summary>
		private const string TARGET = "Trget";
		private const string NAME_ATTRIBUTE = "name";
		/// <summary>
		/// Backing fields for the lazily resolved settings properties below. A null value makes the
		/// next get look the model up again.
		/// </summary>
		public ErrorMappingToolSettingsModel _errorMappingSettingsModel;
		public ECAMTableEditorTableSettingsModel _ecamTableEditorSettingsModel;

		private ObservableCollection<object> _selectedItemsGmasList = new ObservableCollection<object>();

		public GMASUserFilesViewModel()
		{
			Model = new GMASUserFilesModel();
			Name = "GMASUserFiles";

			ImportCmd = new RelayCommand(OnImportCmdClick, CanImportEnable);
			AddFileToGMASCommand = new RelayCommand(OnAddFileToGMASClick, CanAddFileToGMASEnable);
			ClearFilesCommand = new RelayCommand(OnClearFilesClick, CanClearFilesEnable);
			ClearAllFilesCommand = new RelayCommand(OnClearAllFilesClick, CanClearAllFilesEnable);
		}

		/// <summary>
		/// The first get takes the model from CurrentSettingsModel.ToolSettings by SettingsID. If
		/// no entry exists, it creates one, resets its folders from UserFilesSettings and registers
		/// it, so later lookups share the same instance. If the stored entry is of another type,
		/// the cast yields null and the lookup repeats on the next get.
		/// </summary>
		public ToolSettingsModel ErrorMappingSettingsModel
		{ 
			get
			{
				if (_errorMappingSettingsModel == null)
				{
					var settingsModel = EASApplicationContext.Instance.CurrentSettingsModel;
					string key = ErrorMappingToolSettingsModel.SettingsID;
					if (settingsModel.ToolSettings.ContainsKey(key))
					{
						_errorMappingSettingsModel = settingsModel.ToolSettings[key] as ErrorMappingToolSettingsModel;
					}
					else
					{
						_errorMappingSettingsModel = new ErrorMappingToolSettingsModel();

						_errorMappingSettingsModel.ResetFolders(settingsModel.UserFilesSettings);


						settingsModel.ToolSettings[key] = _errorMappingSettingsModel;
					}
				}
				return _errorMappingSettingsModel;
			}
			set
			{
				// A value of any other type stores null, which sends the next get back to the
				// shared settings.
				_errorMappingSettingsModel = value as ErrorMappingToolSettingsModel;
			}
		}

		/// <summary>
		/// Same lazy lookup and register-if-missing rule as ErrorMappingSettingsModel, keyed by the
		/// ECAM table editor SettingsID.
		/// </summary>
		public ToolSettingsModel ECAMTableEditorSettingsModel
		{
			get
			{
				if (_ecamTableEditorSettingsModel == null)
				{
					var settingsModel = EASApplicationContext.Instance.CurrentSettingsModel;
					string key = ECAMTableEditorTableSettingsModel.SettingsID;
					if (settingsModel.ToolSettings.ContainsKey(key))
					{
						_ecamTableEditorSettingsModel = settingsModel.ToolSettings[key] as ECAMTableEditorTableSettingsModel;
					}
					else
					{
						_ecamTableEditorSettingsModel = new ECAMTableEditorTableSettingsModel();

						_ecamTableEditorSettingsModel.ResetFolders(settingsModel.UserFilesSettings);
						settingsModel.ToolSettings[key] = _ecamTableEditorSettingsModel;
					}
				}
				return _ecamTableEditorSettingsModel;
			}
			set
			{
				_ecamTableEditorSettingsModel = value as ECAMTableEditorTableSettingsModel;
			}
		}

		private GMASUserFilesModel _model;
		public GMASUserFilesModel Model
		{
			get
			{
				return _model;
			}
			set
			{
				// Moving the DirtyChanged handler from the old model to the new one keeps a
				// replaced model from still reporting dirty state. The equality check avoids
				// subscribing twice to the same model.
				if (_model != value)
				{
					if (_model != null)
						_model.DirtyChanged -= OnDirtyChanged;

					_model = value;

					if (_model != null)
						_model.DirtyChanged += OnDirtyChanged;

					OnPropertyChanged("Model");
				}
			}
		}

		public string ImportPath
		{
			get
			{
				return _importPath;
			}
			set
			{
				_importPath = value;
				OnPropertyChanged("ImportPath");
			}
		}

		private SearchStatus _showSearchResults;
		public SearchStatus ShowSearchResults
		{
			get
			{
				return _showSearchResults;
			}
			set
			{
				_showSearchResults = value;
				OnPropertyChanged("ShowSearchResults");
			}
		}

		string _searchText;
		public string SearchText
		{
			get
			{
				return _searchText;
			}
			set
			{
				_searchText = value;
				// Null or empty text switches the view back to Unsearch. Any other text, including
				// whitespace only, counts as Search.
				if (string.IsNullOrEmpty(SearchText))
				{
					ShowSearchResults = SearchStatus.Unsearch;
				}
				else
				{
					ShowSearchResults = SearchStatus.Search;
				}
				// Refreshing each directory's view re-runs FilterFiles with the new text. This
				// needs Model.DirectoryList to be set, as SetDirectoryList does.
				foreach (DirectoryData d in Model.DirectoryList)
				{
					d.ChildrenCollectionView.Refresh();
				}
				OnPropertyChanged("SearchText");
			}
		}

		private ISelectedTreeItem _selectedDirectory;
		public ISelectedTreeItem SelectedDirectory
		{
			get
			{
				return _selectedDirectory;
			}
			set
			{
				_selectedDirectory = value;
				OnPropertyChanged("SelectedDirectory");
			}
		}

		private bool _gmasHasFiles;
		public bool GmasHasFiles
		{
			get
			{
				return _gmasHasFiles;
			}
			set
			{
				_gmasHasFiles = value;
				OnPropertyChanged("GmasHasFiles");
			}
		}

		public ObservableCollection<object> SelectedItemsGmasList
		{
			get
			{
				return _selectedItemsGmasList;
			}
			set
			{
				_selectedItemsGmasList = value;
				OnPropertyChanged("SelectedItemsGmasList");
			}
		}


		#region Confguration based members

		/// <summary>
		/// Replacing Model through the setter moves the DirtyChanged hook. The target list is built
		/// before the directory list, and both start from fresh disk and workspace state.
		/// </summary>
		public override void WFDViewModel_Init(bool onClear = false)
		{
			Model = new GMASUserFilesModel();
			SetGMASList();
			SetDirectoryList();

		}

		/// <summary>
		/// Adds the page under the root element only when some target has files. Targets with empty
		/// lists and files without a FullName are left out.
		/// </summary>
		public override void SaveModelXML(XDocument doc)
		{
			if (doc != null)
			{
				try
				{
					if (Model != null && Model.GmasList != null && Model.GmasList.Count > 0)
					{
						// Each file is written as its parent folder name plus its file name. For
						// example, ...\UserFiles\Maps\a.txt becomes Maps\a.txt, which
						// OpenConfigurationXML joins back onto the current user files folder. Any
						// exception, including a root element that is not found, leaves the page
						// out of the document.
						doc.Element(GetRootXMLXElementName()).Add(
							new XElement(GMAS_USER_FILES_PAGE,
								new XElement(GMAS_USER_FILES_LIST,
									from item in Model.GmasList
									where item != null && item.FileList != null && item.FileList.Count > 0
										select new XElement(TARGET, new XAttribute(NAME_ATTRIBUTE, item.GmasName),
											from file in item.FileList
											where file.FileProp != null && !string.IsNullOrEmpty(file.FileProp.FullName)
												select new XElement(FILE,
													Path.Combine(Path.GetFileName(Path.GetDirectoryName(file.FileProp.FullName)),
													Path.GetFileName(file.FileProp.FullName)))))));
					}
				}
				catch (Exception)
				{

				}
			}
		}



		public override void OpenConfigurationXML(XElement rootXElement)
		{
			try
			{
				XElement WXElement = rootXElement.Element(GMAS_USER_FILES_PAGE);
				if (WXElement != null)
				{

					if (!IsXElementContainXElement(WXElement, GMAS_USER_FILES_LIST))
					{
						return;
					}

					XElement fileList = WXElement.Element(GMAS_USER_FILES_LIST);

					// The projection runs fully before any file is added. An entry without the
					// name attribute therefore throws here, and the whole restore is abandoned by
					// the catch below.
					var openFileList = fileList.Elements().Select(item =>
					new
					{
						TargetName = item.Attribute(NAME_ATTRIBUTE).Value,
						FileItems = item.Elements().Select(file =>new {FileName = file.Value
				}).ToList()
					}).ToList();

					foreach (var item in openFileList)
					{
						// Entries whose name matches no current target are skipped.
						var gmasTarget = Model.GmasList.FirstOrDefault(x => x.GmasName == item.TargetName);

						if (gmasTarget != null && item.FileItems != null)
						{
							foreach (var file in item.FileItems)
							{
								if (file != null)
								{
									// For a stored Maps\a.txt, the directory is Maps and the file
									// is looked up as CurrentPath\<user files folder>\Maps\a.txt.
									var fileName = file.FileName.ToString();
									var directory = Path.GetDirectoryName(fileName);

									string directoryTarget = Path.Combine(WFDViewModel.CurrentPath, WFDEnvironmentMainItemsContext.GetName(WFDEnvironmentMainItem.GmasUserFiles), directory);

									if (Directory.Exists(directoryTarget))
									{
										string fullPathFile = Path.Combine(directoryTarget, Path.GetFileName(fileName));
										if (File.Exists(fullPathFile))
										{
											// Files that no longer exist on disk are dropped
											// silently. One that is already linked to the target,
											// compared by full path, is not added twice.
											var existingFile = gmasTarget.FileList.FirstOrDefault(x => x.FileProp.FullName == fullPathFile);
											if (existingFile == null)
											{
												var fileProp = new FileInfo(fullPathFile);
												gmasTarget.FileList.Add(new FileData() { FileProp = fileProp, Parent = item.TargetName });
											}
										}
									}
								}
							}
						}
					}
					// Recomputes the flag that enables ClearAllFilesCommand after the restore.
					CheckGMASHasFiles();
				}
			}
			catch (Exception)
			{

			}
		}

		/// <summary>
		/// A target node loses all its files. A file node is removed from the target named by its
		/// Parent, passing the same object to Remove.
		/// </summary>
		private void DeleteBySelectedItem(ISelectedTreeItem treeItem)
		{
			if (treeItem != null)
			{
				if (!treeItem.IsFile)
				{
					var gmasData = treeItem as GmasData;
					gmasData.FileList.Clear();
				}
				else
				{
					var file = treeItem as FileData;
					var gmas = Model.GmasList.FirstOrDefault(x => x.GmasName == file.Parent);

					if (gmas != null && gmas.FileList != null)
					{
						gmas.FileList.Remove(file);
					}
				}
			}
		}

		/// <summary>
		/// Builds a fresh target list every time, sorted by target Name. Each entry is keyed by
		/// ToString(), and every lookup by GmasName in this class uses that key.
		/// </summary>
		private void SetGMASList()
		{
			if (Model != null)
			{
				Model.GmasList = new NotifyDirtyCollection<GmasData> { NotifyOnCollectionChanged = false };
				var maestroTargets = new TargetModelsCollection();
				MainModel.Instance.Workspace.Targets.GetMaestroTargets(ref maestroTargets);

				foreach (var gmasTarget in maestroTargets.OrderBy(x => x.Name))
				{
					Model.GmasList.Add(new GmasData
						{
							GmasTarget = gmasTarget,
							GmasName = gmasTarget.ToString(),
							FileList = new ObservableCollection<FileData>()
						});
				}
			}
		}

		/// <summary>
		/// Creates one DirectoryData per enum value, in enum value order, even when the folder is
		/// missing; that entry simply gets an empty list. Only top-level files are read, and hidden
		/// files or extensions that IsLegalFile rejects are skipped.
		/// </summary>
		public void SetDirectoryList()
		{
			var directoryList = new ObservableCollection<DirectoryData>();

			foreach (GMASUserDirectoryEnum enumValue in Enum.GetValues(typeof (GMASUserDirectoryEnum)))
			{
				var fileList = new ObservableCollection<FileData>();
				// The folder name comes from the resource key "<EnumName>DirectoryName", such as
				// "ErrorMappingDirectoryName".
				var directoryName = Resource.ResourceManager.GetString(string.Format("{0}DirectoryName", enumValue.ToString()));

				string directoryTarget = Path.Combine(WFDViewModel.CurrentPath, WFDEnvironmentMainItemsContext.GetName(WFDEnvironmentMainItem.GmasUserFiles), directoryName);

				if (Directory.Exists(directoryTarget))
				{
					var dInfo = new DirectoryInfo(directoryTarget);
					foreach (var file in dInfo.GetFiles())
					{
						if (IsLegalFile(enumValue, Path.GetExtension(file.Name)) && (file.Attributes & FileAttributes.Hidden) == 0)
						{
							// Parent holds the enum name so that OnImportCmdClick can parse the
							// category back from a selected file.
							fileList.Add(new FileData { FileProp = file, Parent = enumValue.ToString() });
						}
					}
				}

				var directoryData = new DirectoryData();
				directoryData.DirectoryName = enumValue;
				directoryData.FileList = fileList;
				// The default view is shared by every binding to this collection, so the filter
				// applies wherever the list is shown.
				directoryData.ChildrenCollectionView = CollectionViewSource.GetDefaultView(directoryData.FileList);
				directoryData.ChildrenCollectionView.Filter = FilterFiles;
				directoryList.Add(directoryData);
			}
			Model.DirectoryList = directoryList;
		}

		/// <summary>
		/// A case-insensitive substring match on the file name against the trimmed text. For
		/// example, a search of " MAP " matches ErrorMap.txt. When a search is active, items that
		/// are not FileData are hidden.
		/// </summary>
		private bool FilterFiles(object item)
		{
			FileData file = item as FileData;

			if (string.IsNullOrWhiteSpace(_searchText))
			{
				return true;
			}

			return (file != null && file.FileProp.Name.ToLower().Contains(_searchText.Trim().ToLower()));
		}

		/// <summary>
		/// Adds without a duplicate check and leaves GmasHasFiles unchanged. A target name that is
		/// not in the list is ignored.
		/// </summary>
		public void AddFileToGmas(FileInfo file, string gmasTarget)
		{
			if (Model != null)
			{
				var gmasFiles = Model.GmasList.FirstOrDefault(x => x.GmasName == gmasTarget);

				if (gmasFiles != null)
				{
					gmasFiles.FileList.Add(new FileData { FileProp = file, Parent = gmasTarget });
				}
			}
		}
		#endregion Confguration based members

		#region Checks

		/// <summary>
		/// MotionProfiles and MiscellaneousUserFiles accept any extension. The others accept only the extensions
		/// listed, compared in lower case.
		/// </summary>
		private bool IsLegalFile(GMASUserDirectoryEnum directory, string extension)
		{
			// An empty extension fails every explicit list. Only the two categories that accept
			// anything return true for it.
			var extensionLower = extension.ToLower();
			switch (directory)
			{
				case GMASUserDirectoryEnum.ErrorMapping:
					if (extensionLower == ".txt" || extensionLower == ".xls" || extensionLower == ".xlsx" || extensionLower == ".gmp" || extensionLower == ".gmpx")
					{
						return true;
					}
					break;
				case GMASUserDirectoryEnum.ECAMTables:
					if (extensionLower == ".xlsx" || extensionLower == ".gcx" || extensionLower == ".cam")
					{
						return true;
					}
					break;
				case GMASUserDirectoryEnum.MotionProfiles:
					return true;
				case GMASUserDirectoryEnum.GMASUserParameters:
					if (extensionLower == ".xml")
					{
						return true;
					}
					break;
				case GMASUserDirectoryEnum.MiscellaneousUserFiles:
					return true;
				default:
					break;
			}
			return false;
		}

		/// <summary>
		/// Stops at the first target that has any file. An empty target list gives false, and a
		/// null Model leaves the flag as it was.
		/// </summary>
		private void CheckGMASHasFiles()
		{
			if (Model != null)
			{
				foreach (var gmas in Model.GmasList)
				{
					if (gmas.FileList != null && gmas.FileList.Count > 0)
					{
						GmasHasFiles = true;
						return;
					}
				}
				GmasHasFiles = false;
			}
		}

		#endregion Checks

		#region Command
		#region ImportCmd

		public ICommand ImportCmd { get; set; }

		private bool CanImportEnable()
		{
			if (SelectedDirectory != null)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// For a selected file, the category is parsed from its Parent. If parsing fails,
		/// directoryType holds the enum's default value.
		/// </summary>
		private void OnImportCmdClick()
		{
			if (SelectedDirectory != null)
			{
				GMASUserDirectoryEnum directoryType;
				if (SelectedDirectory.IsFile)
				{
					var file = SelectedDirectory as FileData;
					Enum.TryParse(file.Parent, out directoryType);
				}
				else
				{
					var dir = SelectedDirectory as DirectoryData;
					directoryType = dir.DirectoryName;
				}

				var openFileDialog = new System.Windows.Forms.OpenFileDialog();
				// The dialog filter comes from the resource key "<EnumName>Filter".
				openFileDialog.Filter = Resource.ResourceManager.GetString(string.Format("{0}Filter", directoryType.ToString()));
				openFileDialog.Multiselect = true;
				switch (directoryType)
				{
					case GMASUserDirectoryEnum.ErrorMapping:
						// Starts in the folder of the last remembered path, through
						// GetExistingDirectoryName.
						openFileDialog.InitialDirectory = EASApplicationContext.GetExistingDirectoryName(ErrorMappingSettingsModel.LoadSavePath);
						break;
					case GMASUserDirectoryEnum.ECAMTables:
						openFileDialog.InitialDirectory = EASApplicationContext.GetExistingDirectoryName(ECAMTableEditorSettingsModel.LoadSavePath);
						break;
					case GMASUserDirectoryEnum.MotionProfiles:
					case GMASUserDirectoryEnum.GMASUserParameters:
					case GMASUserDirectoryEnum.MiscellaneousUserFiles:
						openFileDialog.InitialDirectory = EASApplicationContext.GetExistingDirectoryName(ImportPath);
						break;
				}

				if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					//Create user files directory
					string directories = Path.Combine(WFDViewModel.CurrentPath, WFDEnvironmentMainItemsContext.GetName(WFDEnvironmentMainItem.GmasUserFiles));
					// Creates the user files root first and then the category folder under it, so
					// that File.Copy always has a target folder.
					bool existDirectories = Directory.Exists(directories);
					if (!existDirectories)
					{
						Directory.CreateDirectory(directories);
					}

					// In a multiselect dialog all chosen files share one folder. The folder of
					// FileName therefore serves as the source for every name in SafeFileNames.
					string directoryFrom = Path.GetDirectoryName(openFileDialog.FileName);
					var directoryName = Resource.ResourceManager.GetString(string.Format("{0}DirectoryName", directoryType.ToString()));
					string directoryTarget = Path.Combine(directories, directoryName);
					existDirectories = Directory.Exists(directoryTarget);
					if (!existDirectories)
					{
						Directory.CreateDirectory(directoryTarget);
					}

					bool isAdded = false;

					foreach (string safeFileName in openFileDialog.SafeFileNames)
					{

						var extension = Path.GetExtension(safeFileName).ToLower();
						string fullPathFile = Path.Combine(directoryTarget, safeFileName);
						// Files without an extension are skipped even in the categories that
						// accept any extension.
						if (!string.IsNullOrEmpty(extension) && IsLegalFile(directoryType, extension))
						{
							bool overwrite = false;
							//Check if file is exist
							if (File.Exists(fullPathFile))
							{
								// Yes lets File.Copy overwrite the existing copy. No skips this
								// file and goes on with the rest.
								var result = SyreLio.Core.UI.DynamicDialog.MessagePanel.ShowWarningMessagePanel(Resource.ImportFileTitle,
								string.Format(Resource.ImportFileMessage, fullPathFile), System.Windows.Forms.MessageBoxButtons.YesNo);

								if (result == System.Windows.Forms.DialogResult.Yes)
								{
									overwrite = true;
								}
								else if (result == System.Windows.Forms.DialogResult.No)
								{
									continue;
								}
							}

							try
							{
								// A failed copy skips that file without a message, and the file is
								// not listed.
								File.Copy(Path.Combine(directoryFrom, safeFileName), fullPathFile, overwrite);
							}
							catch (Exception)
							{
								continue;
							}

							var directory = Model.DirectoryList.FirstOrDefault(x => x.DirectoryName == directoryType);
							if (directory != null)
							{
								if (directory.FileList == null)
								{
									directory.FileList = new ObservableCollection<FileData>();
								}

								var fileInfo = new FileInfo(Path.Combine(directoryTarget, safeFileName));
								// An overwritten file is already listed, so the full-path check
								// keeps it from appearing twice. isAdded is still set, because the
								// copy succeeded.
								if (!directory.FileList.Any(file => file.FileProp.FullName == Path.Combine(directoryTarget, safeFileName)))
								{
									directory.FileList.Add(new FileData() { FileProp = fileInfo, Parent = directory.DirectoryName.ToString() });
								}
								isAdded = true;
							}
						}
					}
					// The remembered import location is updated only when at least one file was
					// imported. For ErrorMapping and ECAMTables the file path is stored; for
					// the other categories only its folder is stored.
					if (isAdded)
					{
						switch (directoryType)
						{
							case GMASUserDirectoryEnum.ErrorMapping:
								ErrorMappingSettingsModel.LoadSavePath = openFileDialog.FileName;
								break;
							case GMASUserDirectoryEnum.ECAMTables:
								ECAMTableEditorSettingsModel.LoadSavePath = openFileDialog.FileName;
								break;
							case GMASUserDirectoryEnum.MotionProfiles:
							case GMASUserDirectoryEnum.GMASUserParameters:
							case GMASUserDirectoryEnum.MiscellaneousUserFiles:
								ImportPath = Path.GetDirectoryName(openFileDialog.FileName);

								break;
						}
					}
				}
			}

		}
		#endregion ImportCmd

		#region AddFileToGMASCommand

		public ICommand AddFileToGMASCommand { get; set; }
		/// <summary>
		/// Enabled only when a file, not a folder, is selected in the directory tree and at least
		/// one target-side item is selected.
		/// </summary>
		private bool CanAddFileToGMASEnable()
		{
			if (SelectedDirectory != null && SelectedDirectory.IsFile && SelectedItemsGmasList != null && SelectedItemsGmasList.Count > 0)
			{
				return true;
			}
			return false;
		}

		private void OnAddFileToGMASClick()
		{
			// Only the first selected target-side item is used. If it is a file, the file is added
			// to that file's target.
			if (SelectedItemsGmasList != null && SelectedItemsGmasList.Count > 0 && SelectedItemsGmasList[0] is ISelectedTreeItem)
			{
				var fileToAdd = SelectedDirectory as FileData;
				GmasData gmasToAddTo = null;

				if (SelectedItemsGmasList[0] is GmasData)
				{
					gmasToAddTo = SelectedItemsGmasList[0] as GmasData;
				}
				else //SelectedItemsGmasList[0] is FileData
				{
					var fileGmas = SelectedItemsGmasList[0] as FileData;
					gmasToAddTo = Model.GmasList.FirstOrDefault(x => x.GmasName == fileGmas.Parent);
				}

				// The duplicate check compares the full paths of the files.
				if (gmasToAddTo != null && gmasToAddTo.FileList != null && gmasToAddTo.FileList.FirstOrDefault(x => x.FileProp.FullName == fileToAdd.FileProp.FullName) == null)
				{
					// The new entry shares the source FileInfo but records the target name as
					// Parent, which DeleteBySelectedItem uses to find the list to remove it from.
					gmasToAddTo.FileList.Add(new FileData { FileProp = fileToAdd.FileProp, Parent = gmasToAddTo.GmasName });
					GmasHasFiles = true;
				}
			}
		}

		#endregion AddFileToGMASCommand

		#region ClearAllFilesCommand
		public ICommand ClearAllFilesCommand { get; set; }

		private bool CanClearAllFilesEnable()
		{
			if (GmasHasFiles)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Empties every target's list and then keeps only target nodes in the selection, because
		/// the selected file nodes no longer belong to any list.
		/// </summary>
		private void OnClearAllFilesClick()
		{
			if (Model != null)
			{
				foreach (var gmas in Model.GmasList)
				{
					if (gmas.FileList != null && gmas.FileList.Count > 0)
					{
						gmas.FileList.Clear();
					}
				}

				SelectedItemsGmasList = new ObservableCollection<object>(SelectedItemsGmasList.OfType<GmasData>());
				GmasHasFiles = false;
			}
		}
		#endregion
		#region ClearFilesCommand

		public ICommand ClearFilesCommand { get; set; }

		/// <summary>
		/// Enabled when any selected item is a file, or when it is a target that still has files.
		/// </summary>
		private bool CanClearFilesEnable()
		{
			if (SelectedItemsGmasList != null && SelectedItemsGmasList.Count > 0)
			{
				foreach (var item in SelectedItemsGmasList)
				{
					ISelectedTreeItem treeItem = item as ISelectedTreeItem;
					if (treeItem != null)
					{
						if (treeItem.IsFile)
						{
							return true;
						}
						else
						{
							var gmas = treeItem as GmasData;
							if (gmas.FileList != null && gmas.FileList.Count > 0)
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Deletes every selected item, with the last one handled after the loop. It then drops
		/// file nodes from the selection and recomputes GmasHasFiles from what is left.
		/// </summary>
		public void OnClearFilesClick()
		{

			if (SelectedItemsGmasList != null)
			{
				int i = 0;
				for (; i < SelectedItemsGmasList.Count - 1; i++)
				{
					DeleteBySelectedItem(SelectedItemsGmasList[i] as ISelectedTreeItem);
				}

				DeleteBySelectedItem(SelectedItemsGmasList[i] as ISelectedTreeItem);


				SelectedItemsGmasList = new ObservableCollection<object>(SelectedItemsGmasList.OfType<GmasData>());
				CheckGMASHasFiles();
			}
		}
		#endregion ClearFilesCommand


		#endregion Command
	}
}
