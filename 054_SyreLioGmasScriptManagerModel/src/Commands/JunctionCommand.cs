/*
 * Pairs each junction script command with a closing label command that is created in the
 * constructor, with the label's type chosen by the concrete subclass. The title is Name followed
 * by a counter. Setting the counter refreshes the title, the display name, the label's counter and
 * the grid's Name and Label entries. If Name is still empty, the setter instead waits for the next
 * NameChanged event to refresh the display name. Cloning gives the copy its own label.
 */
using System;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;

namespace SyreLio.GmasScriptManager.Model.Commands
{
    public abstract class JunctionCommand : FlowScriptCommand
    {
        #region Constructor

        public JunctionCommand()
        {
            // This runs in the base constructor, but the `is` checks in GetLabelInstance still see
            // the concrete subclass type.
            LabelCommand = GetLabelInstance(this);
            IsSetParameters = false;
        }

        #endregion

        #region Public Properties

        public override string CommandTitle
        {
            // For example, Name "Loop" with counter 2 gives the title "Loop 2".
            get { return Name + " " + CommandCounter; }
        }

        public int CommandCounter
        {
            get { return _commandCounter; }

            set
            {
                _commandCounter = value;

                //In case the name is null, the title will be updated when the name will change
                if (!string.IsNullOrEmpty(Name))
                {
                    RereshPropertiesByName();
                }
                else
                {
                    // The handler removes itself after it runs, so each subscription triggers one
                    // display-name refresh.
                    NameChanged += JunctionCommand_NameChanged;
                }
            }
        }

        public LabelCommand LabelCommand
        {
            get { return _labelCommand; }
            set { _labelCommand = value; }
        }

        public bool IsSetParameters
        {
            get { return _isSetParameters; }
            set { _isSetParameters = value; }
        }

        #endregion

        #region Public Methods

        public void RereshPropertiesByName()
        {
            OnPropertyChanged("CommandTitle");
            RefreshDisplayName();
            // Lets the paired label recompute its counter after this command's name or counter
            // changes.
            _labelCommand.InitializeCounter();

            //Assigns new display name for the name property
            IPropItem nameItem = PropertyList.FirstOrDefault(x => x.Name == "Name");
            if (nameItem != null)
            {
                // Shows the name with its counter, such as "Condition 3", in the grid's Name
                // entry.
                nameItem.SetValue(Name + " " + _commandCounter);
            }

            IPropItem labelItem = PropertyList.FirstOrDefault(x => x.Name == "Label");
            if (labelItem != null)
            {
                labelItem.SetValue(LabelCommand.Name);
            }
        }

        #endregion

        #region Events Handling

        private void JunctionCommand_NameChanged(object sender, Core.Base.Elements.NamedElementEventArgs e)
        {
            RefreshDisplayName();
            NameChanged -= JunctionCommand_NameChanged;
        }

        #endregion

        #region Private Methods

        private LabelCommand GetLabelInstance(JunctionCommand relatedCommand)
        {
            // The first matching subclass check picks the end label; any other junction gets a
            // plain LabelCommand.
            if (this is LoopCommand)
                return new EndLoopCommand(relatedCommand);

            if (this is ConditionCommand)
                return new EndConditionCommand(relatedCommand);

            if (this is LoopOnAxesCommand)
                return new EndLoopOnAxesCommand(relatedCommand);

            return new LabelCommand(relatedCommand);
        }

        #endregion

        #region ICloneable Members

        public override object Clone()
        {
            JunctionCommand junctionCommand = (JunctionCommand)base.Clone();
            // The label is cloned with the copy as its related command, so the copy does not point
            // back at this command's label.
            junctionCommand.LabelCommand = LabelCommand.Clone(junctionCommand);
            return junctionCommand;
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Starts at 1, so a new junction is titled "Name 1" before any counter is set.
        /// </summary>
        private int _commandCounter = 1;
        private LabelCommand _labelCommand;
        private bool _isSetParameters;

        #endregion
    }        
}
