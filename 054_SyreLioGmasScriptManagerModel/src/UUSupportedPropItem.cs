using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.UI.WPF.UserUnits;
using System.ComponentModel;

namespace SyreLio.GmasScriptManager.Model
{
    /// <summary>
    /// Property Item with user units support.
    /// </summary>
    /// <typeparam name="T">The type of the value to be stored by the PropItem.</typeparam>
    public class UUSupportedPropItem<T> : PropItem<T>, IUUSupportedPropItem
    {
        /// <summary>
        /// These fields back the IUUSupportedPropItem members. No setter here raises a change
        /// notification, so bound views are not told of changes made through them.
        /// </summary>
        private DispalyUnitsType _dispalyUnitsType;
        private string _textMask;
        private string _maskFormat;
        private bool _isInLoopOnAxes;
        private bool _useDriveUnits;

        /// <summary>
        /// Gets or sets the target unit type.
        /// </summary>
        /// <value>
        /// The target unit type.
        /// </value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int TargetUnitType { get; set; }

        /// <summary>
        /// Gets or sets the script unit.
        /// </summary>
        /// <value>
        /// The script unit.
        /// </value>
        public int ScriptUnitType { get; set; }

        /// <summary>
        /// Gets or sets the type of the disaplay units.
        /// </summary>
        /// <value>
        /// The type of the disaplay units.
        /// </value>
        public DispalyUnitsType DispalyUnitsType
        {
            get { return _dispalyUnitsType; }
            set
            {
                _dispalyUnitsType = value;
            }
        }

        /// <summary>
        /// Gets or sets the text mask.
        /// </summary>
        /// <value>
        /// The text mask.
        /// </value>
        public string TextMask
        {
            get { return _textMask; }
            set { _textMask = value; }
        }

        /// <summary>
        /// Gets or sets the mask format.
        /// </summary>
        /// <value>
        /// The mask format.
        /// </value>
        public string MaskFormat
        {
            get { return _maskFormat; }
            set { _maskFormat = value; }
        }


        /// <summary>
        /// IsInLoopOnAxes and UseDriveUnits are plain flags stored for callers; this class never
        /// reads them.
        /// </summary>
        public bool IsInLoopOnAxes
        {
            get
            {
                return _isInLoopOnAxes;
            }
            set
            {
                // The comparison only skips an identical assignment; no event follows either way.
                if (_isInLoopOnAxes != value)
                {
                    _isInLoopOnAxes = value;
                }
            }
        }

        public bool UseDriveUnits
        {
            get
            {
                return _useDriveUnits;
            }
            set
            {
                if (_useDriveUnits != value)
                {
                    _useDriveUnits = value;
                }
            }
        }

    }
}
