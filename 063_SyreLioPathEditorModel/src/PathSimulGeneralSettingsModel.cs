using System.Collections.Generic;
using SyreLio.Recorder.Action.RecorderToolAction;
using SyreLio.Target.Model;
using SyreLio.View.Model.TableEditor;

namespace SyreLio.PathEditor.Model
{
    /// <summary>
    /// Settings of a path simulation table. The cycle time is the target's while
    /// UseTargetCycleTime is set; the limits of each target are kept apart and read from the
    /// controller, a parameters file or the defaults.
    /// </summary>
    public class PathSimulGeneralSettingsModel : GeneralSettingsModel, IRecorderSettings
    {
        private bool _useTargetCycleTime = true;
        private uint _cycleTime;
        private int _selectedResolutionIndex;
        private bool _useDefaultLimits = true;
        private string _takeLimitsFromFilePath;
        private readonly Dictionary<TargetModel, UpperLimits> _upperLimitsForTarget = new Dictionary<TargetModel, UpperLimits>();

        public bool UseTargetCycleTime
        {
            get { return _useTargetCycleTime; }
            set
            {
                if (_useTargetCycleTime != value)
                {
                    _useTargetCycleTime = value;
                    OnPropertyChanged("UseTargetCycleTime");
                }
            }
        }

        /// <summary>
        /// Cycle time of the simulation, in microseconds.
        /// </summary>
        public uint CycleTime
        {
            get { return _cycleTime; }
            set
            {
                if (_cycleTime != value)
                {
                    _cycleTime = value;
                    OnPropertyChanged("CycleTime");
                }
            }
        }

        /// <summary>
        /// Index of the recording gap in the recorder's list of gaps.
        /// </summary>
        public int SelectedResolutionIndex
        {
            get { return _selectedResolutionIndex; }
            set
            {
                if (_selectedResolutionIndex != value)
                {
                    _selectedResolutionIndex = value;
                    OnPropertyChanged("SelectedResolutionIndex");
                }
            }
        }

        public bool UseDefaultLimits
        {
            get { return _useDefaultLimits; }
            set
            {
                if (_useDefaultLimits != value)
                {
                    _useDefaultLimits = value;
                    OnPropertyChanged("UseDefaultLimits");
                }
            }
        }

        /// <summary>
        /// Parameters file that the limits are taken from while not connected; null takes the
        /// defaults.
        /// </summary>
        public string TakeLimitsFromFilePath
        {
            get { return _takeLimitsFromFilePath; }
            set
            {
                if (_takeLimitsFromFilePath != value)
                {
                    _takeLimitsFromFilePath = value;
                    OnPropertyChanged("TakeLimitsFromFilePath");
                }
            }
        }

        public Dictionary<TargetModel, UpperLimits> UpperLimitsForTarget
        {
            get { return _upperLimitsForTarget; }
        }
    }
}
