/*
 * Builds a catalogue of callable blocks for a project as an OrderedDictionary, keyed by group
 * name, whose values are FBLibrary groups of FBItem entries. GetFunctionBlocks first adds the
 * project's own programs and function blocks from the project database, then adds the blocks known
 * to the block registry, then reshapes the groups to follow the folder tree read by
 * FBTreeXmlDocument. Both gathering passes put each item they keep into an "All" group as well as
 * a group chosen by its origin. The remaining helpers search the finished dictionary, build pin
 * lists for registry blocks, map an item to a project type ID, and dispose and empty the
 * dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml;
using SyreLio.GmasIEC61131Programming.Wrappers;
using K5 = SyreLio.GmasIEC61131Programming.Wrappers.K5;

namespace SyreLio.GmasIEC61131Programming.Model
{
    public static class FBUtil
    {
        #region constants

        /// <summary>
        /// Passed as a filter to the program database queries so that programs of every type are
        /// counted and listed.
        /// </summary>
        private const uint ProgramTypeAll = 255;
        /// <summary>
        /// Compared by equality in GetFunctionBlocksFromPrj, not as a mask, so a program is a
        /// function block only when its attribute is exactly this value.
        /// </summary>
        private const uint ProgramAttributeFunctionBlock = 16;
        /// <summary>
        /// 4095 has the low twelve bits set, so the registry queries list blocks with any of those
        /// attribute bits.
        /// </summary>
        private const uint BlockAttributeMaskAll = 4095;
        private const uint CommentLevelBlockObject = 1;
        private const uint CommentTypeLong = 1;
        private const uint FbConstraintProjectFb = 0;
        /// <summary>
        /// The block attribute values below are single bits tested with bitwise AND, so one block
        /// can set several flags; for example, attributes 66 (2 + 64) make IsSubProgram and
        /// IsFunctionBlock both true.
        /// </summary>
        private const uint BlockAttributeOperation = 1;
        private const uint BlockAttributeFunction = 2;
        private const uint BlockAttributeFb = 4;
        private const uint BlockAttributeFbFlatProcedure = 32;
        private const uint BlockAttributeFunctionBlock = 64;
        private const uint BlockAttributeConnectionPoint = 1024;
        /// <summary>
        /// Array-size codes passed to ProgramParameter: basic pins get 0 and array input pins get
        /// 2.
        /// </summary>
        private const uint ParameterTypeBasic = 0;
        private const uint ParameterTypeArray = 2;

        #endregion constants

        #region functions

        /// <summary>
        /// Returns null for a null project; otherwise returns a new dictionary that holds project
        /// programs first and registry blocks after them, already rearranged by the folder tree.
        /// </summary>
        public static OrderedDictionary GetFunctionBlocks(this ProjectModel project)
        {
            if (project == null)
            {
                return null;
            }

            var dictionary = new OrderedDictionary();
            // Project programs are gathered first, so their "All", "Project" and "Libraries" keys
            // come before the registry library keys in the dictionary's order.
            GetFunctionBlocksFromPrj(project, dictionary);
            GetFunctionBlocksFromDB(project, dictionary, true);

            return dictionary;
        }

        public static void GetFunctionBlocksFromPrj(this ProjectModel project, OrderedDictionary dictionary)
        {
            if (project == null || dictionary == null)
            {
                return;
            }

            // A count below 1 leaves the dictionary unchanged.
            var lProgramCount = K5.DBSrv.GetNbProgram(project.DatabaseClient, project.DatabaseProject, ProgramTypeAll);
            if (lProgramCount < 1)
            {
                return;
            }

            // The array is sized from the count just read, and GetPrograms fills it with program
            // IDs.
            var lProgramsIdArray = new uint[lProgramCount];
            K5.DBSrv.GetPrograms(project.DatabaseClient, project.DatabaseProject, ProgramTypeAll, lProgramsIdArray);

            for (uint iProg = 0; iProg < lProgramCount; iProg++)
            {
                // Structure programs are skipped and never become catalogue items.
                if (!ProgramModel.IsProgramStructure(project.DatabaseClient, project.DatabaseProject, lProgramsIdArray[iProg]))
                {
                    var sb = new System.Text.StringBuilder(1024);
                    K5.DBSrv.GetProgramPath(project.DatabaseClient, project.DatabaseProject, lProgramsIdArray[iProg], sb);
                    var fi = new FileInfo(sb.ToString());
                    // The display name is the file name with its last extension removed, so a path
                    // ending in "Mix.st" gives "Mix"; the name must contain a dot.
                    var progName = fi.Name.Remove(fi.Name.LastIndexOf('.'));
                    var progID = 0U;
                    var programType = 0U;
                    var programAttribute = 0U;
                    K5.DBSrv.GetProgramDesc(project.DatabaseClient, project.DatabaseProject, lProgramsIdArray[iProg], ref progID, ref programType, ref programAttribute);
                    var isFB = programAttribute == ProgramAttributeFunctionBlock;
                    // A program that is not a function block is kept only when its on-call flag
                    // equals 1; all other programs are skipped.
                    var isProgram = !isFB && K5.DBSrv.GetProgramOnCallFlag(project.DatabaseClient, project.DatabaseProject, lProgramsIdArray[iProg]) == 1;
                    if (isProgram || isFB)
                    {
                        var libName = ProgramModel.GetProgramLibraryName(project.DatabaseClient, project.DatabaseProject, lProgramsIdArray[iProg]);
                        if (string.IsNullOrEmpty(libName))
                        {
                            // Programs without a library name are filed under "Project".
                            libName = "Project";
                        }
                        var comment = ProjectModel.GetComment(project.DatabaseClient, project.DatabaseProject, lProgramsIdArray[iProg], CommentType.Long);
                        // A non-empty long comment is appended in IEC comment form, giving for
                        // example "Mix (* blends inputs *)"; without one the comment is just the
                        // name.
                        comment = string.IsNullOrEmpty(comment) ? progName : string.Format("{0} {1}{2}{3}", progName, "(* ", comment, " *)");

                        // When no parameters are found, Params stays null and both pin counts
                        // become 0.
                        var programParams = ProgramParameters.ObtainParameters(project, lProgramsIdArray[iProg]);
                        var fbItem = new FBItem(project)
                        {
                            ID = lProgramsIdArray[iProg],
                            Name = progName,
                            LibName = libName,
                            Comment = comment,
                            IsDBObject = false,
                            IsStandard = false,
                            IsOperation = false,
                            IsSubProgram = isProgram,
                            IsFunctionBlock = isFB,
                            InpNum = (uint)(programParams != null ? programParams.GetAllInParametersNumber() : 0),
                            OutNum = (uint)(programParams != null ? programParams.GetOutParametersNumber() : 0),
                            Params = programParams,
                            Icon = IntPtr.Zero
                        };

                        // Groups are created lazily, so a key exists only once some item has been
                        // placed in it.
                        if (!dictionary.Contains("All"))
                        {
                            dictionary.Add("All", new FBLibrary("All", FBLibraryType.All));
                        }
                        ((FBLibrary)dictionary["All"]).AddItem(fbItem);

                        // Project items go into one flat "Project" group; any other item goes into
                        // a sub-folder of "Libraries" named after its library, created on first
                        // use.
                        if (fbItem.IsFromProject)
                        {
                            if (!dictionary.Contains("Project"))
                            {
                                dictionary.Add("Project", new FBLibrary("Project", FBLibraryType.Project));
                            }
                            ((FBLibrary)dictionary["Project"]).AddItem(fbItem);
                        }
                        else
                        {
                            if (!dictionary.Contains("Libraries"))
                            {
                                dictionary.Add("Libraries", new FBLibrary("Libraries", FBLibraryType.ExternalLibrary));
                            }
                            var libFbLib = (FBLibrary)dictionary["Libraries"];
                            if (!libFbLib.ContainsSubFolder(fbItem.LibName))
                            {
                                libFbLib.AddSubFolder(new FBLibrary(fbItem.LibName, FBLibraryType.ExternalLibrary));
                            }
                            libFbLib.AddItemToSubFolder(fbItem);
                        }
                    }
                }
            }
        }

        public static void GetFunctionBlocksFromDB(this ProjectModel project, OrderedDictionary dictionary)
        {
            if (project == null || dictionary == null)
            {
                return;
            }

            // The registry calls take no project handle, so this pass lists every registered block
            // regardless of the project.
            var blocksCount = K5.DBReg.GetNbBlock(BlockAttributeMaskAll);
            var blocks = new uint[blocksCount];
            K5.DBReg.GetBlocks(BlockAttributeMaskAll, blocks);

            for (var i = 0; i < blocksCount; i++)
            {
                var blkId = blocks[i];
                var blkAttributes = 0U;
                var blkChange = 0U;
                var inputCount = 0U;
                var outputCount = 0U;
                // Returns a pointer to the block's ANSI name and fills the attribute bits and the
                // pin counts through the ref arguments.
                var pBlockDesc = K5.DBReg.GetBlockDesc(blkId, ref blkAttributes, ref blkChange, ref inputCount, ref outputCount);
                var name = Marshal.PtrToStringAnsi(pBlockDesc);
                var libName = Marshal.PtrToStringAnsi(K5.DBReg.GetBlockLibName(blkId));
                // Any constraint value other than 0 marks the block as standard.
                var isStandard = K5.DBReg.GetFBConstraint(blkId, uint.MaxValue) != FbConstraintProjectFb;
                // The length is read first so the buffer can hold the comment plus its terminator;
                // a length of 12 gives a capacity of 13, and 13 is passed as the buffer size.
                var length = K5.DBReg.GetCommentLength(CommentLevelBlockObject, CommentTypeLong, name);
                var sb = new System.Text.StringBuilder((int)length + 1);
                K5.DBReg.GetComment(CommentLevelBlockObject, CommentTypeLong, name, sb, length + 1);
                var comment = sb.ToString();
                comment = string.IsNullOrEmpty(comment) ? name : string.Format("{0} {1}{2}{3}", name, "(* ", comment, " *)");

                var fbItem = new FBItem(project)
                {
                    ID = blkId,
                    Name = name,
                    LibName = libName,
                    LibBuild = FBItem.GetLibBuildTime(libName),
                    Comment = comment,
                    IsDBObject = true,
                    IsStandard = isStandard,
                    IsOperation = (blkAttributes & BlockAttributeOperation) != 0,
                    IsSubProgram = (blkAttributes & BlockAttributeFunction) != 0 || (blkAttributes & BlockAttributeFbFlatProcedure) != 0,
                    IsFunctionBlock = (blkAttributes & BlockAttributeFb) != 0 || (blkAttributes & BlockAttributeFunctionBlock) != 0 || (blkAttributes & BlockAttributeConnectionPoint) != 0,
                    InpNum = inputCount,
                    OutNum = outputCount,
                    Params = ObtainParameters(project, blkId),
                    Icon = K5.DBReg.GetFBIcon(blkId)
                };

                // Only items from this library kind get a library version.
                if (fbItem.IsFromGallerexLib)
                {
                    // Set library version
                    fbItem.LibVersion = FBItem.GetGallerexLibVersion();
                }

                if (!dictionary.Contains("All"))
                {
                    dictionary.Add("All", new FBLibrary("All", FBLibraryType.All));
                }
                ((FBLibrary)dictionary["All"]).AddItem(fbItem);

                // Registry blocks are grouped at the top level under their own library name,
                // unlike project items, which are nested inside "Libraries".
                if (!dictionary.Contains(fbItem.LibName))
                {
                    dictionary.Add(fbItem.LibName, new FBLibrary(fbItem.LibName, fbItem.IsFromGallerexLib ? FBLibraryType.GallerexLibrary : FBLibraryType.ExternalLibrary));
                }
                ((FBLibrary)dictionary[fbItem.LibName]).AddItem(fbItem);
            }

        }

        /// <summary>
        /// Runs the registry pass and, when refactor is true, then reshapes the whole dictionary,
        /// including groups added earlier by the project pass.
        /// </summary>
        public static void GetFunctionBlocksFromDB(this ProjectModel project, OrderedDictionary dictionary, bool refactor)
        {
            GetFunctionBlocksFromDB(project, dictionary);

            if (refactor)
            {
                // Re-arrange function block dictionary according to the XML file
                RefactorFbDictionary(dictionary);
            }
        }

        public static void RefactorFbDictionary(OrderedDictionary dictionary)
        {
            // Loads the folder tree; with no folders the dictionary stays as it is.
            var tree = new FBTreeXmlDocument();
            if (tree.FoldersCount == 0)
            {
                return;
            }

            foreach (XmlNode pFolder in tree.Folders)
            {
                var category = FBTreeXmlDocument.GetFolderCategory(pFolder);

                // A tree folder acts only on the group whose key equals the folder's category;
                // folders with no matching group are ignored.
                if (dictionary.Contains(category))
                {
                    var fbList = dictionary[category] as FBLibrary;
                    if (fbList != null)
                    {
                        // Starts as the names of every item in the group; RefactorFbLibrary
                        // removes each name it places, so what is left is the set of unplaced
                        // items.
                        var remainingItems = fbList.GetItemsList();
                        var newFbLibrary = RefactorFbLibrary(dictionary, fbList, pFolder, remainingItems);
                        // Null means the group was empty or the folder lists neither sub-folders
                        // nor nodes, and in that case the group is kept unchanged.
                        if (newFbLibrary != null)
                        {
                            // Add items that did not appear in XML file
                            if (remainingItems.Count > 0)
                            {
                                AddRemainingItems(dictionary, fbList, newFbLibrary, pFolder, remainingItems);
                            }

                            // Removing and re-adding moves the group to the end of the
                            // dictionary's order and re-keys it by the folder name, which may
                            // differ from the category; Add throws if another entry already uses
                            // that name.
                            dictionary.Remove(category);
                            dictionary.Add(newFbLibrary.Name, newFbLibrary);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new group named and coloured from the XML folder, keeping the source group's
        /// type. A folder with sub-folders is handled only through them, so any nodes it also lists
        /// are ignored; a folder with neither yields null.
        /// </summary>
        private static FBLibrary RefactorFbLibrary(OrderedDictionary dictionary, FBLibrary fbLib, XmlNode xmlLib, List<string> remainingItems)
        {
            if (fbLib == null || fbLib.Count == 0 || xmlLib == null)
            {
                return null;
            }

            var folderName = FBTreeXmlDocument.GetFolderName(xmlLib);
            var folderColor = FBTreeXmlDocument.GetFolderColorEx(xmlLib);
            var fbXmlLib = new FBLibrary(folderName, fbLib.Type) { Color = folderColor };

            // Refactor SubFolders
            if (FBTreeXmlDocument.GetSubFoldersCount(xmlLib) > 0)
            {
                // Recurses through RefactorFbLibrary for each sub-folder, sharing the same
                // remainingItems list, so an item placed in one sub-folder is no longer counted as
                // remaining.
                RefactorSubFolders(dictionary, fbLib, fbXmlLib, xmlLib, remainingItems);
                return fbXmlLib;
            }

            // Refactor nodes
            if (FBTreeXmlDocument.GetNodesCount(xmlLib) > 0)
            {
                RefactorNodes(dictionary, fbLib, fbXmlLib, xmlLib, remainingItems);
                return fbXmlLib;
            }

            return null;
        }

        /// <summary>
        /// Adds one item per XML node that has a non-empty name, block and category, looked up by
        /// the node's block name. The lookup can return an item from another group, so a folder may
        /// gather blocks from several libraries.
        /// </summary>
        private static void RefactorNodes(OrderedDictionary dictionary, FBLibrary fbLib, FBLibrary fbXmlLib, XmlNode xmlLib, List<string> remainingItems)
        {
            // Get nodes from XML
            var pNodes = FBTreeXmlDocument.GetNodes(xmlLib);

            foreach (XmlNode pNode in pNodes)
            {
                var nodeFbName = FBTreeXmlDocument.GetNodeName(pNode);
                if (!string.IsNullOrEmpty(nodeFbName))
                {
                    var nodeBlock = FBTreeXmlDocument.GetNodeBlock(pNode);
                    if (!string.IsNullOrEmpty(nodeBlock))
                    {
                        var nodeCategory = FBTreeXmlDocument.GetNodeCategoryEx(pNode);
                        if (!string.IsNullOrEmpty(nodeCategory))
                        {
                            // Find function block in dictionary
                            var fbItem = dictionary.FindFunctionBlockEx(fbLib, nodeCategory, nodeBlock);
                            if (fbItem != null)
                            {
                                // Remove from remaining list
                                if (remainingItems.Contains(fbItem.Name))
                                {
                                    remainingItems.Remove(fbItem.Name);
                                }

                                fbXmlLib.AddItem(fbItem);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sub-folders that come back null or empty are not attached, so the new tree holds no
        /// empty folders.
        /// </summary>
        private static void RefactorSubFolders(OrderedDictionary dictionary, FBLibrary fbLib, FBLibrary fbXmlLib, XmlNode xmlLib, List<string> remainingItems)
        {
            // Get sub-folders from XML
            var pSubFolders = FBTreeXmlDocument.GetSubFolders(xmlLib);
            foreach (XmlNode pSubFolder in pSubFolders)
            {
                var subFolder = RefactorFbLibrary(dictionary, fbLib, pSubFolder, remainingItems);
                if (subFolder != null && subFolder.Count != 0)
                {
                    fbXmlLib.AddSubFolder(subFolder);
                }
            }
        }

        /// <summary>
        /// Collects items the XML did not place into the folder's default sub-folder, or into
        /// "Miscellaneous" when none is named, and attaches it only if it receives at least one
        /// item.
        /// </summary>
        private static void AddRemainingItems(OrderedDictionary dictionary, FBLibrary fbLib, FBLibrary fbXmlLib, XmlNode xmlLib, List<string> remainingItems)
        {
            var category = FBTreeXmlDocument.GetFolderCategory(xmlLib);
            var defFolderName = FBTreeXmlDocument.GetDefSubFolderEx(xmlLib);
            if (string.IsNullOrEmpty(defFolderName))
            {
                defFolderName = "Miscellaneous";
            }

            // An existing sub-folder with the default name is reused, so unplaced items join it
            // instead of a second folder with the same name.
            var subFolder = fbXmlLib.GetSubFolder(defFolderName)
                         ?? new FBLibrary(defFolderName, fbLib.Type) { Color = FBTreeXmlDocument.GetFolderColorEx(xmlLib) };

            foreach (var fbName in remainingItems)
            {
                var fbItem = dictionary.FindFunctionBlockEx(fbLib, category, fbName);
                if (fbItem != null)
                {
                    subFolder.AddItem(fbItem);
                }
            }

            if (subFolder.Count > 0)
            {
                fbXmlLib.AddSubFolder(subFolder);
            }
        }

        /// <summary>
        /// Returns null when the project is null or the block handle is 0. Otherwise it builds a
        /// parameter list with all inputs first, in pin order, followed by all outputs.
        /// </summary>
        public static ProgramParameters ObtainParameters(ProjectModel project, uint hBlock)
        {
            if (project == null || hBlock == 0)
            {
                return null;
            }

            var blkAttributes = 0U;
            var blkChange = 0U;
            var inputCount = 0U;
            var outputCount = 0U;
            K5.DBReg.GetBlockDesc(hBlock, ref blkAttributes, ref blkChange, ref inputCount, ref outputCount);
            var pParams = new ProgramParameters(null);

            for (uint i = 0; i < inputCount; i++)
            {
                var pinAttrib = 0U;
                var inpPinName = Marshal.PtrToStringAnsi(K5.DBReg.GetBlockInput(hBlock, i, ref pinAttrib));
                var pinTypeName = Marshal.PtrToStringAnsi(K5.DBReg.GetBlockInputPinTypeName(hBlock, i));
                var isArray = K5.DBReg.IsBlockInputArray(hBlock, i);
                if (isArray)
                {
                    // Array input pins get "[]" appended to their type name and array-size code 2;
                    // reference inputs become InOut parameters.
                    pinTypeName += "[]";
                }
                var pinTypeArraySize = isArray ? ParameterTypeArray : ParameterTypeBasic;
                var attrib = K5.DBReg.IsBlockInputRef(hBlock, i) ? ProgramParameterAttribute.InOut : ProgramParameterAttribute.Input;
                pParams.Add(new ProgramParameter(project, 0, inpPinName, "", attrib, pinTypeName, pinTypeArraySize, 0));
            }
            for (uint i = 0; i < outputCount; i++)
            {
                var pinAttrib = 0U;
                var outPinName = Marshal.PtrToStringAnsi(K5.DBReg.GetBlockOutput(hBlock, i, ref pinAttrib));
                var pinTypeName = Marshal.PtrToStringAnsi(K5.DBReg.GetBlockOutputPinTypeName(hBlock, i));
                // Output arrays are detected from the pin name through FBItem rather than from the
                // registry, and outputs always get array-size code 0.
                if (FBItem.IsBlockOutputArray(outPinName))
                {
                    pinTypeName += "[]";
                }
                pParams.Add(new ProgramParameter(project, 0, outPinName, "", ProgramParameterAttribute.Output, pinTypeName, 0, 0));
            }

            return pParams;
        }

        /// <summary>
        /// Scans entries in insertion order and returns the first match, comparing names without
        /// regard to case. Direct FBItem values are compared by their name, and FBLibrary values
        /// are searched with GetItemEx; the result is null when nothing matches.
        /// </summary>
        public static FBItem FindFunctionBlock(this OrderedDictionary dictionary, string name)
        {

            if (dictionary == null)
            {
                return null;
            }

            foreach (DictionaryEntry entry in dictionary)
            {
                FBItem item = null;
                if (entry.Value is FBItem)
                {
                    item = entry.Value as FBItem;
                }
                else if (entry.Value is FBLibrary)
                {
                    var fbLib = entry.Value as FBLibrary;
                    item = fbLib.GetItemEx(name);
                }

                if (item != null)
                {
                    if (string.Compare(item.Name, name, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        return item;
                    }
                }

            }

            return null;
        }

        /// <summary>
        /// Searches the given group first. When the name is missing there and that group's name
        /// equals the category, the search stops with null; for example, group "Standard" with
        /// category "Standard" never looks further. Otherwise every non-empty FBLibrary in the
        /// dictionary is searched in order, and the first hit is returned.
        /// </summary>
        public static FBItem FindFunctionBlockEx(this OrderedDictionary dictionary, FBLibrary fbLib, string category, string name)
        {
            // 1st, Search in the given library
            if (fbLib != null)
            {
                var fbItem = fbLib.GetItemEx(name);
                if (fbItem != null)
                {
                    return fbItem;
                }

                // was not found -->
                // ... if the library is with the same category wanted , we will not search anymore
                if (string.Compare(fbLib.Name, category, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    return null;
                }
            }

            // 2nd, Search in libraries other from the given library
            if (dictionary != null)
            {
                foreach (DictionaryEntry entry in dictionary)
                {
                    var fbLibItem = (entry.Value) as FBLibrary;
                    if (fbLibItem != null && fbLibItem.Count != 0)
                    {
                        var item = fbLibItem.GetItemEx(name);
                        if (item != null)
                        {
                            return item;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Scans the project's type list in order and returns the ID of the first type whose name
        /// equals the item name, ignoring case. A result of 0 means no project, no types, or no
        /// match.
        /// </summary>
        public static uint GetTypeID(this FBItem item)
        {
            if (item == null || item.Project == null)
            {
                return 0;
            }

            var count = K5.DBSrv.GetNbType(item.Project.DatabaseClient, item.Project.DatabaseProject);
            
            if (count == 0)
            {
                return 0;
            }

            var typesIdArray = new uint[count];
            K5.DBSrv.GetTypes(item.Project.DatabaseClient, item.Project.DatabaseProject, typesIdArray);
            for (int i = 0; i < count; i++)
            {
                var type = 0U;
                var typeName = Marshal.PtrToStringAnsi(K5.DBSrv.GetTypeDesc(item.Project.DatabaseClient, item.Project.DatabaseProject, typesIdArray[i], ref type));
                if (String.Compare(typeName, item.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    return typesIdArray[i];
                }
            }

            return 0;
        }

        /// <summary>
        /// Disposes only the top-level values that implement IDisposable, then removes every entry;
        /// values that do not implement it are just dropped.
        /// </summary>
        public static void ClearDictionary(this OrderedDictionary dictionary)
        {
            if (dictionary == null)
            {
                return;
            }

            // Dispose objects
            foreach (DictionaryEntry entry in dictionary)
            {
                var item = entry.Value as IDisposable;
                if (item != null)
                {
                    item.Dispose();
                }
            }

            dictionary.Clear();
        }

        #endregion functions
    }
}
