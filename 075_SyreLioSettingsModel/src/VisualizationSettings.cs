using System;
using System.Xml.Serialization;
using SyreLio.Core.Base;

namespace SyreLio.Settings.Model
{
    [Serializable]
    public class VisualizationSettings : CategoryItem
    {
        public VisualizationSettings()
            : base("Visualization")
        {
        }

        /// <summary>
        /// Applied only on a first run: a small screen starts with both the group bar and the
        /// ribbon collapsed.
        /// </summary>
        public void OnFirstSetting(bool isSmallScreen)
        {
            if (isSmallScreen)
            {
                IsLeftGroupBarCollapsed = true;
                IsRibbonCollapsed = true;
            }
        }

        [XmlAttribute]
        public ColorSchemeEnum ColorScheme
        {
            get { return _colorScheme; }
            set
            {
                // The change event is raised only when the value really changes, so loading the
                // same scheme again does not restyle the views.
                if (_colorScheme != value)
                {
                    _colorScheme = value;
                    if (ColorScheme_Changed != null)
                    {
                        ColorScheme_Changed(this, new EventArgs());
                    }
                }
            }
        }

        private ColorSchemeEnum _colorScheme;
        /// <summary>
        /// Raised after the new colour scheme has been stored.
        /// </summary>
        public event EventHandler ColorScheme_Changed;

        [XmlAttribute]
        public int MainFormXLocation
        {
            get { return _mainFormXLoaction; }
            set { _mainFormXLoaction = value; }
        }

        [XmlAttribute]
        public int MainFormYLocation
        {
            get { return _mainFormYLoaction; }
            set { _mainFormYLoaction = value; }
        }

        [XmlAttribute]
        public int MainFormWidth
        {
            get { return _mainFormWidth; }
            set { _mainFormWidth = value; }
        }

        [XmlAttribute]
        public int MainFormHeight
        {
            get { return _mainFormHeight; }
            set { _mainFormHeight = value; }
        }

        [XmlAttribute]
        public int LeftGroupBarWidth
        {
            get { return _leftGroupBarWidth; }
            set { _leftGroupBarWidth = value; }
        }

        [XmlAttribute]
        public bool IsMainFormMinimized
        {
            get { return _isMainFormMinimized; }
            set { _isMainFormMinimized = value; }
        }

        [XmlAttribute]
        public bool IsMainFormMaximized
        {
            get { return _isMainFormMaximized; }
            set { _isMainFormMaximized = value; }
        }

        [XmlAttribute]
        public bool IsLeftGroupBarCollapsed
        {
            get { return _isLeftGroupBarCollapsed; }
            set { _isLeftGroupBarCollapsed = value; }
        }

        [XmlAttribute]
        public bool IsRibbonCollapsed
        {
            get { return _isRibbonCollapsed; }
            set { _isRibbonCollapsed = value; }
        }

        [XmlAttribute]
        public int RecorderSignalDialogWidth
        {
            get { return _RecorderSignalDialogWidth; }
            set { _RecorderSignalDialogWidth = value; }
        }

        [XmlAttribute]
        public int RecorderSignalDialogHeight
        {
            get { return _RecorderSignalDialogHeight; }
            set { _RecorderSignalDialogHeight = value; }
        }

        /// <summary>
        /// The X location of the main windows form on the screen
        /// </summary>
        private int _mainFormXLoaction;
        /// <summary>
        /// The Y location of the main windows form on the screen
        /// </summary>
        private int _mainFormYLoaction;
        /// <summary>
        /// The Width of the main windows form on the screen
        /// </summary>
        private int _mainFormWidth;
        /// <summary>
        /// The Height of the main windows form on the screen
        /// </summary>
        private int _mainFormHeight;

        /// <summary>
        /// The Width of the left group bar on the main windows form on the screen
        /// this field is need because this width is set before the form load setup first screen
        /// </summary>
        private int _leftGroupBarWidth = 222;
        /// <summary>
        /// A flag that indicates if the main form is minimized: if the form is closed in a minimizde state then we will save the "last known state" on normal state
        /// but we will remeber that he was minimized, so next time when the user will run the application, it will open in minimized state..
        /// </summary>
        private bool _isMainFormMinimized;
        /// <summary>
        /// A flag that indicates if the main form is maximized: if the form is closed in a maximizde state then we will save the "last known state" on normal state
        /// but we will remeber that he was maximized, so next time when the user will run the application, it will open in maximized state..
        /// </summary>
        private bool _isMainFormMaximized = true;

        /// <summary>
        /// A flag that indicates if the left group bar is collapsed: in small screen, if the user will close the software while the group bar is collapsed,
        /// then this should open the next time collapsed as well..
        /// </summary>
        private bool _isLeftGroupBarCollapsed;
        /// <summary>
        /// A flag that indicates if the ribbon is collapsed: in small screen, if the user will close the software while the ribbon is collapsed,
        /// then this should open the next time collapsed as well..
        /// </summary>
        private bool _isRibbonCollapsed;

        /// <summary>
        /// Determines the width of the Recorder signal press dialog (3192, added the signal to group)
        /// </summary>
        private int _RecorderSignalDialogWidth;

        /// <summary>
        /// Determines the height of the Recorder signal press dialog (3192, added the signal to group)
        /// </summary>
        private int _RecorderSignalDialogHeight;
    }
}
