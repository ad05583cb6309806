/*
 * Reads a project folder's appli.xml forward-only and collects the Name attribute of every Folder
 * element, nested ones included, into a flat list. The constructor reads the file only when it
 * exists, so Folders stays null if the file is missing or unreadable. Program, File, Vars,
 * GlobalDef, Types and Profiles elements are matched and then ignored, and reading continues into
 * their children. The resulting list supports case-insensitive lookup and the choice of an unused
 * folder name such as Folder3.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using SyreLio.GmasIEC61131Programming.Helper.Tools;

namespace SyreLio.GmasIEC61131Programming.Model
{
  /// <summary>
  /// This class reads an appli.xml file (XML).
  /// The contained file list is accessible.
  /// </summary>
  public class ProjectTreeReader
  {
    #region Tags

    public const string ConfigFileName = "appli.xml";

    public const string FolderTag = "Folder";
    public const string ProjectTag = "Project";
    public const string ProgramTag = "Program";
    public const string FileTag = "File";
    public const string VarsTag = "Vars";
    public const string ProfilesTag = "Profiles";
    public const string GlobalDefTag = "GlobalDef";
    public const string TypesTag = "Types";

    public const string NameTag = "Name";

    #endregion

    #region Construction

    public ProjectTreeReader(string folder)
    {
      #region Body

      // The path is set even when the file is missing; in that case nothing is read until
      // ReadConfigFile is called.
      ConfigFilePath = FileHelper.CombineFolders(folder, ConfigFileName);
      if (ConfigFileExists)
        ReadConfigFile();

      #endregion
    }

    #endregion

    #region Read

    public bool ReadConfigFile()
    {
      #region Body

      try
      {
        // Each call creates a fresh list, so rereading replaces earlier names instead of appending
        // to them.
        Folders = new List<string>();
        using (XmlReader reader = XmlReader.Create(ConfigFilePath))
        {
          // This positions the reader on the root element, and the loop's first Read moves past
          // it, so the root element itself is never examined.
          reader.MoveToContent();
          ReadContent(reader);
          return true;
        }
      }
      catch
      {
        // can't read file
        Folders = null;
        // Both a missing file and a parse error end here, leaving Folders null so that HasFolders
        // is false.
        return false;
      }

      #endregion
    }

    private void ReadContent(XmlReader reader)
    {
      #region Body

      // Each element goes to the matchers in turn, and the first one that claims it ends the step.
      // Unclaimed elements reach ReadFolder, which ignores any name other than Folder.
      while (reader.Read())
      {
        if (reader.NodeType != XmlNodeType.Element)
          continue;
        if (ReadProgram(reader))
          continue;
        if (ReadFile(reader))
          continue;
        if (ReadVars(reader))
          continue;
        if (ReadGlobalDefines(reader))
          continue;
        if (ReadDataTypes(reader))
          continue;
        if (ReadProfiles(reader))
          continue;
        ReadFolder(reader);
      }

      #endregion
    }


    #region Folder

    private void ReadFolder(XmlReader reader)
    {
      #region Body

      if(!CompareReaderName(reader, FolderTag))
        return;
      while (reader.MoveToNextAttribute())
      {
        if (!CompareReaderName(reader, NameTag))
          continue;
        // Only the first Name attribute is taken. A Folder without one adds nothing, but its
        // content is still scanned.
        Folders.Add(reader.Value);
        break;
      }
      ReadFolderContent(reader);

      #endregion
    }

    private void ReadFolderContent(XmlReader reader)
    {
      #region Body

      while (reader.Read())
      {
        if (reader.NodeType == XmlNodeType.EndElement)
        {
          // Nested folders are handled by recursion, so a Folder end tag seen at this level ends
          // the current folder's scan.
          if (FolderTag == reader.Name)
            return;
          continue;
        }
        if(reader.NodeType != XmlNodeType.Element)
          continue;
        if (ReadProgram(reader))
          continue;
        if (ReadFile(reader))
          continue;
        // manage sub folders
        ReadFolder(reader);
      }

      #endregion
    }

    #endregion

    #region Program

    private bool ReadProgram(XmlReader reader)
    {
      #region Body

      if (!CompareReaderName(reader, ProgramTag))
        return false;
      // GetName leaves the reader on an attribute, and the next Read moves on to the following
      // node.
      string name = GetName(reader);
      return !string.IsNullOrEmpty(name);

      #endregion
    }

    #endregion

    #region File

    private bool ReadFile(XmlReader reader)
    {
      #region Body

      if (!CompareReaderName(reader, FileTag))
        return false;
      string name = GetName(reader);
      return !string.IsNullOrEmpty(name);

      #endregion
    }

    #endregion

    #region Vars

    private bool ReadVars(XmlReader reader)
    {
      #region Body

      return CompareReaderName(reader, VarsTag);

      #endregion
    }

    #endregion

    #region Profiles

    private bool ReadProfiles(XmlReader reader)
    {
      #region Body

      return CompareReaderName(reader, ProfilesTag);

      #endregion
    }

    #endregion

    #region GlobalDefines

    private bool ReadGlobalDefines(XmlReader reader)
    {
      #region Body

      return CompareReaderName(reader, GlobalDefTag);

      #endregion
    }

    #endregion

    #region ReadDataTypes

    private bool ReadDataTypes(XmlReader reader)
    {
      #region Body

      return CompareReaderName(reader, TypesTag);

      #endregion
    }

    #endregion

    private static string GetName(XmlReader reader)
    {
      #region Body

      string n = string.Empty;
      // Scans every attribute, so the last Name wins, unlike ReadFolder, which takes the first.
      while (reader.MoveToNextAttribute())
      {
        if (CompareReaderName(reader, NameTag))
          n = reader.Value;
      }
      return n;

      #endregion
    }

    private static bool CompareReaderName(XmlReader reader, string name)
    {
      #region Body

      // The comparison ignores case and culture, so FOLDER and folder both match.
      return string.Compare(reader.Name, name, true, System.Globalization.CultureInfo.InvariantCulture) == 0;

      #endregion
    }


    #endregion

    #region Contains

    public bool IsTheOwner(ProjectModel project)
    {
      #region Validation

      if (project == null)
        return false;

      #endregion

      #region Body

      // True when the project folder combined with appli.xml gives the same path text as this
      // reader's path, ignoring case.
      return
        string.Compare(
          ConfigFilePath, 
          FileHelper.CombineFolders(project.Folder, ConfigFileName), 
          StringComparison.InvariantCultureIgnoreCase) == 0;

      #endregion
    }

    #endregion

    #region Get / Set

    public string ConfigFilePath { get; set; }

    public bool ConfigFileExists
    {
      get
      {
        #region Body

        return File.Exists(ConfigFilePath);

        #endregion
      }
    }

    public List<string> Folders { get; protected set; }

    public bool HasFolders
    {
      get
      {
        #region Body

        return Folders != null && Folders.Count > 0;

        #endregion
      }
    }

    #region Folder

    public bool Contains(string folder)
    {
      #region Validation

      // With no list, because the file was unread or failed to load, no name is contained, so
      // CheckAndChange accepts any name.
      if (!HasFolders)
        return false;

      #endregion

      #region Body

      foreach (string f in Folders)
      {
        if (string.Compare(f, folder, StringComparison.InvariantCultureIgnoreCase) == 0)
          return true;
      }

      return false;

      #endregion
    }

    public bool CheckAndChange(ref string folder, string baseName = "Folder")
    {
      #region Body

      // Example: with Folder1 and Folder2 listed and an empty input, the name becomes Folder1,
      // then Folder2, then Folder3, and false is returned. An unlisted name stays unchanged and
      // returns true. A listed name such as Pumps is replaced by baseName plus a number, not by
      // Pumps plus a number.
      int i = 1;
      if (string.IsNullOrEmpty(folder))
      {
        folder = string.Format("{0}{1}", baseName, i);
      }
      while (Contains(folder))
      {
        i++;
        folder = string.Format("{0}{1}", baseName, i);
      }
      return (i == 1);

      #endregion
    }

    #endregion

    #endregion
  }
}
