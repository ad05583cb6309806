/*
 * Maps each workspace main item to its directory name, taken from resource strings, through a
 * static list that is built the first time it is needed. Each public method builds the list if it
 * is still null and then queries it with LINQ. All four entries are added as folders, so
 * GetAllFileNames returns an empty sequence and GetAllFolderNames returns all four names.
 */
using System.Collections.Generic;
using System.Linq;
using SyreLio.UploadsAndDownloads.Model.Properties;

namespace SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload
{
    public enum WFDEnvironmentMainItem
    {
        ParametersHandling,
        UserPrograms,
        Firmware,
        GmasUserFiles
    }

    /// <summary>
    /// Keeps the directory names in one place, so path builders such as UserProgramUtils get them
    /// from here.
    /// </summary>
    public static class WFDEnvironmentMainItemsContext
    {
        #region Fields

        /// <summary>
        /// Stays null until the first call to a public method, which fills it through
        /// InitItemsList.
        /// </summary>
        private static List<WFDEnvironmentMainItemDetails> _items;

        #endregion

        #region Methods

        /// <summary>
        /// Centralizing the naming holding point
        /// </summary>
        private static void InitItemsList()
        {
            // The order of the Add calls sets the order GetAllFolderNames returns: parameters,
            // firmware, GMAS user files, then user programs. This is not the enum order.
            _items = new List<WFDEnvironmentMainItemDetails>();
            _items.Add(new WFDEnvironmentMainItemDetails
            {
                Item = WFDEnvironmentMainItem.ParametersHandling, 
                Name = Resources.ParameterHandlingDirectory, 
                IsFolder = true
            });
            _items.Add(new WFDEnvironmentMainItemDetails
            {
                Item = WFDEnvironmentMainItem.Firmware,
                Name = Resources.FirmwareDirectory,
                IsFolder = true
            });

            _items.Add(new WFDEnvironmentMainItemDetails
            {
                Item = WFDEnvironmentMainItem.GmasUserFiles, 
                Name = Resources.GMASUserFilesDirectoryName, 
                IsFolder = true
            });

            _items.Add(new WFDEnvironmentMainItemDetails
            {
                Item = WFDEnvironmentMainItem.UserPrograms,
                Name = Resources.UserProgramsDirectory,
                IsFolder = true
            });
        }

        public static IEnumerable<string> GetAllFolderNames()
        {
            if (_items == null)
                InitItemsList();

            // The query is deferred, so it runs only when the caller enumerates it, and it reads
            // whatever _items holds at that time.
            return _items.Where(x => x.IsFolder).Select(x => x.Name);
        }

        public static IEnumerable<string> GetAllFileNames()
        {
            if (_items == null)
                InitItemsList();

            return _items.Where(x => !x.IsFolder).Select(x => x.Name);
        }

        public static string GetName(WFDEnvironmentMainItem item)
        {
            if (_items == null)
                InitItemsList();

            WFDEnvironmentMainItemDetails wfdEnvironmentMainItemDetails = _items.FirstOrDefault(x => x.Item == item);
            // Returns null when no entry matches, for example a value cast from a number that has
            // no entry in the list.
            if (wfdEnvironmentMainItemDetails == null)
                return null;

            return wfdEnvironmentMainItemDetails.Name;            
        }

        #endregion
    }

    /// <summary>
    /// Pairs an item with its name and a flag that decides whether the name appears in the folder
    /// listing or the file listing.
    /// </summary>
    internal class WFDEnvironmentMainItemDetails
    {
        #region Properties

        public WFDEnvironmentMainItem Item { get; set; }
        
        public string Name { get; set; }

        public bool IsFolder { get; set; }
     
        #endregion
    }
}
