/*
 * Holds paths for user files and settings files, and hands out one shared instance through
 * Instance or GetInstance, created lazily under a lock. The public constructor still allows
 * separate instances that share no state with the shared one. Setting FilePathInMyDocumentsFolder
 * also writes a full path under the user's Documents folder into DefaultUserFilesLocation, so
 * DefaultUserFilesLocation must be assigned first. SettingsFilesFolder and
 * GetEasPersonalitiesFolder build paths under the local application data folder.
 */
using System;
using System.IO;

namespace SyreLio.Settings.Model
{
  public class FileSystemUtility
  {
    #region members

    /// <summary>
    /// The path to the folder where the settings files
    /// are located on the user's application data folder.
    /// </summary>

    private string _settingsFilePath;
    private UserFilesModel _defaultUserFilesLocation;
    private string _filePathInMyDocumentsFolder;

    #region Properties

    public UserFilesModel DefaultUserFilesLocation
    {
      get { return _defaultUserFilesLocation; }
      set { _defaultUserFilesLocation = value; }
    }

    public string FilePathInMyDocumentsFolder
    {
      get { return _filePathInMyDocumentsFolder; }
      // Setting "MyFiles" stores "<Documents>\MyFiles" in UserFilesPath; if
      // DefaultUserFilesLocation is still null, this throws NullReferenceException.
      set
      {
        _filePathInMyDocumentsFolder = value;
        _defaultUserFilesLocation.UserFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\" + _filePathInMyDocumentsFolder;
      }
    }

    public string EasSystemFolder { get; set; }

    public string EasConfigurationFolder { get; set; }

    public string GetEasPersonalitiesFolder()
    {
      string localAppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

      if (localAppDataFolder == null) return string.Empty;

      var appDataDir = new DirectoryInfo(localAppDataFolder);

      // The result is <LocalAppData>\SyreLio\Application Studio\Personalities.
      return Path.Combine(appDataDir.FullName, @"SyreLio\Application Studio\", "Personalities");
    }

    public string SettingsFilesFolder
    {
      get
      {
        // Joins with a literal backslash, not Path.Combine, so a null or empty _settingsFilePath
        // yields the folder followed by a trailing backslash.
        return String.Format(@"{0}\{1}", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), _settingsFilePath);
      }
    }
    #endregion
    #endregion

    #region GetInstance

    public static FileSystemUtility Instance
    {
      get { return GetInstance(); }
    }

    public static FileSystemUtility GetInstance()
    {
      // The lock ensures that concurrent first calls create only one instance.
      lock (syncRoot)
      {
        if (_instance == null)
          _instance = new FileSystemUtility();

        return _instance;
      }
    }
    #endregion

    #region Constructor

    public FileSystemUtility()
    {
    }
    #endregion

    private static FileSystemUtility _instance;
    private static readonly object syncRoot = new Object();
  }
}
