using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace SyreLio.Settings.Model.Recorder
{
    /// <summary>
    /// Fixed recorder options shared by all recorder tools. It is not saved with the settings, so
    /// every run starts from these values.
    /// </summary>
    [Serializable]
    public class RecorderGeneralSettings : CategoryItem
    {
        public RecorderGeneralSettings()
            : base("RecorderGeneralSettings")
        {
            RecorderGAPsList = new List<int> { 1, 2, 4, 8, 16, 32, 64, 128 };
            SignalColors = new List<Color>
            {
                Color.Blue, Color.Red, Color.Green, Color.Magenta,
                Color.DarkOrange, Color.DarkCyan, Color.Purple, Color.Brown
            };
            // The same palette as packed 0x00BBGGRR values for the scope files.
            SDVColors = SignalColors.Select(ColorTranslator.ToWin32).ToList();
            MaxContinuousRecordedSamples = 1000000;
        }

        /// <summary>
        /// The recorder gap factors a user can choose: one sample kept every n sampling periods.
        /// </summary>
        public List<int> RecorderGAPsList { get; set; }

        /// <summary>
        /// Colours given to new signals in turn.
        /// </summary>
        public List<Color> SignalColors { get; set; }

        /// <summary>
        /// The signal colours written into saved scope files.
        /// </summary>
        public List<int> SDVColors { get; set; }

        /// <summary>
        /// The most samples kept on a chart while recording continuously.
        /// </summary>
        public int MaxContinuousRecordedSamples { get; set; }
    }
}
