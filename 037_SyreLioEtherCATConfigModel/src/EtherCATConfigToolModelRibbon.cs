using System;

namespace SyreLio.EtherCATConfig.Model
{
    /// <summary>
    /// The state the EtherCAT configuration ribbon tab follows: which page is shown, whether a
    /// user start-up command is selected, and changes of the selected slave's user commands.
    /// </summary>
    public partial class EtherCATConfigToolModel
    {
        private bool _isInitCommandSelection;
        private bool _isFmmuCommandSelection;
        private bool _hasInitCommandSelection;

        /// <summary>Raised after IsInitCommandSelection changed.</summary>
        public event EventHandler InitCommandSelectionChangedEvent;

        /// <summary>Raised after IsFmmuCommandSelection changed.</summary>
        public event EventHandler FmmuCommandSelectionChangedEvent;

        /// <summary>Raised after HasInitCommandSelection changed.</summary>
        public event EventHandler HasInitCommandSelectionChangedEvent;

        /// <summary>Raised after the selected slave's start-up commands were rebuilt or its user commands deleted.</summary>
        public event EventHandler UserCommandCollectionChanged;

        /// <summary>Whether the start-up commands page is shown (the ribbon's commands for it apply).</summary>
        public bool IsInitCommandSelection
        {
            get { return _isInitCommandSelection; }
            set
            {
                if (_isInitCommandSelection != value)
                {
                    _isInitCommandSelection = value;
                    Raise(InitCommandSelectionChangedEvent, EventArgs.Empty);
                }
            }
        }

        /// <summary>Whether the FMMU page is shown (the ribbon's commands for it apply).</summary>
        public bool IsFmmuCommandSelection
        {
            get { return _isFmmuCommandSelection; }
            set
            {
                if (_isFmmuCommandSelection != value)
                {
                    _isFmmuCommandSelection = value;
                    Raise(FmmuCommandSelectionChangedEvent, EventArgs.Empty);
                }
            }
        }

        /// <summary>Whether one of the user start-up commands is selected (edit and delete apply to it).</summary>
        public bool HasInitCommandSelection
        {
            get { return _hasInitCommandSelection; }
            set
            {
                if (_hasInitCommandSelection != value)
                {
                    _hasInitCommandSelection = value;
                    Raise(HasInitCommandSelectionChangedEvent, EventArgs.Empty);
                }
            }
        }

        private void OnUserCommandCollectionChanged()
        {
            Raise(UserCommandCollectionChanged, EventArgs.Empty);
        }
    }
}
