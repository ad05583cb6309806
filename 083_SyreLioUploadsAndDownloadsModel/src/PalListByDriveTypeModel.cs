using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Target.Model.TargetDevices;
using DraleLix.Drive.EASComponents;

namespace SyreLio.UploadsAndDownloads.Model
{
    /// <summary>
    /// Holds one PAL list per drive hardware type so a default PAL can be picked for the chosen
    /// drive.
    /// </summary>
    public class PalListByDriveTypeModel
    {
        #region Public Properties
        /// <summary>
        /// Score Pal list
        /// </summary>
        public ObservableCollection<KeyValuePair<int, string>> Score
        {
            get;
            set;
        }

        /// <summary>
        /// GCon A Pal list
        /// </summary>
        public ObservableCollection<KeyValuePair<int, string>> GconA
        {
            get;
            set;
        }

        /// <summary>
        /// GCon C Pal list
        /// </summary>
        public ObservableCollection<KeyValuePair<int, string>> GconC
        {
            get;
            set;
        }

        /// <summary>
        /// GCon E Pal list
        /// </summary>
        public ObservableCollection<KeyValuePair<int, string>> GconE
        {
            get;
            set;
        }

        /// <summary>
        /// Method that gets the first pal of the list that fits the trg of the NG drive that was chosen in the combobox drive
        /// </summary>
        /// <param name="trg">trg of the chosen drive</param>
        /// <returns>the first pal of the list that fits the NG drive type</returns>
        public KeyValuePair<int, string> GetMatchPal(SingleAxisTargetModel trg)
        {
            // Only Score, Gcona, Gconc and Gcone are handled; any other hardware type falls
            // through to the default pair.
            switch (trg.NGDriveType)
            {

                case HardwareType.Score:
                    // A null list is skipped, but an empty one makes First() throw
                    // InvalidOperationException.
                    if (Score != null)
                        return Score.First();
                    break;
                case HardwareType.Gcona:
                    if (GconA != null)
                        return GconA.First();
                    break;
                case HardwareType.Gconc:
                    if (GconC != null)
                        return GconC.First();
                    break;
                case HardwareType.Gcone:
                    if (GconE != null)
                        return GconE.First();
                    break;
            }
            // Default pair is key 0 with a null value, returned when no list matches or the list
            // is null.
            return new KeyValuePair<int, string>();
        }

        #endregion //Public Properties
    }
}
