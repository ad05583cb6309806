/*
 * Loads a firmware file through GoldFirmwareReader and, when loading completes, returns its
 * version plus the PAL description lists from four sections under the keys SCORE, GCONA, GCONC and
 * GCONE. Every list pairs a 1-based position with the section's description at that position. The
 * four blocks repeat the same copy loop, differing only in the section read and the key used.
 */
using DraleLix.Drive.EASComponents.UploadsAndDownloads;
using System.Collections.Generic;

namespace DraleLix.Drive.EASComponents
{
    public static class PalReader
    {
        /// <summary>
        /// Returns false with both outputs null when the reader did not finish loading; otherwise
        /// returns true, even when no section holds PALs and the dictionary comes back empty.
        /// </summary>
        public static bool ReadPalFile(string path, out Dictionary<string, List<KeyValuePair<int, string>>> pals, out string version)
        {
            GoldFirmwareReader goldFirmware = new GoldFirmwareReader(path);
            if (!goldFirmware.LoadComplete)
            {
                pals = null;
                version = null;
                return false;
            }
            version = goldFirmware.Version;
            pals = new Dictionary<string, List<KeyValuePair<int, string>>>();
            // A section is added only when its count is positive, so an empty section leaves its
            // key absent rather than mapped to an empty list; for example a count of 3 yields
            // entries keyed 1, 2 and 3 holding descriptions 0, 1 and 2.
            if (goldFirmware.SectionPalScore.NumberPal > 0)
            {
                List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>();
                for (int i = 0; i < goldFirmware.SectionPalScore.NumberPal; i++)
                {
                    list.Add(new KeyValuePair<int, string>(i + 1, goldFirmware.SectionPalScore.DescriptionPALs[i]));
                }
                pals.Add("SCORE", list);
            }
            if (goldFirmware.SectionPalA.NumberPal > 0)
            {
                List<KeyValuePair<int, string>> numeratedList = new List<KeyValuePair<int, string>>();
                for (int i = 0; i < goldFirmware.SectionPalA.NumberPal; i++)
                {
                    numeratedList.Add(new KeyValuePair<int, string>(i + 1, goldFirmware.SectionPalA.DescriptionPALs[i]));
                }
                pals.Add("GCONA", numeratedList);
            }
            if (goldFirmware.SectionPalC.NumberPal > 0)
            {
                List<KeyValuePair<int, string>> numeratedList = new List<KeyValuePair<int, string>>();
                for (int i = 0; i < goldFirmware.SectionPalC.NumberPal; i++)
                {
                    numeratedList.Add(new KeyValuePair<int, string>(i + 1, goldFirmware.SectionPalC.DescriptionPALs[i]));
                }
                pals.Add("GCONC", numeratedList);
            }
            if (goldFirmware.SectionPalE.NumberPal > 0)
            {
                List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>();
                for (int i = 0; i < goldFirmware.SectionPalE.NumberPal; i++)
                {
                    list.Add(new KeyValuePair<int, string>(i + 1, goldFirmware.SectionPalE.DescriptionPALs[i]));
                }
                pals.Add("GCONE", list);
            }
            return true;
        }
    }
}
