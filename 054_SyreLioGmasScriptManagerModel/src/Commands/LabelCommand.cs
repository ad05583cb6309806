/*
 * Marker command paired with a JunctionCommand, whose Name and CommandCounter set this label's
 * name and read-only properties. The constructor taking a related command builds a hidden Name
 * property plus either LabelName, for JumpCommand, or RelatedName for other kinds.
 * InitializeCounter then derives the name through RefreshName and copies it into those properties.
 * Renaming the related command updates the RelatedName caption once.
 */
using System;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Tools.Model.Properties;

namespace SyreLio.GmasScriptManager.Model.Commands
{
    public class LabelCommand : FlowScriptCommand
    {
        #region members

        private JunctionCommand _relatedCommand;
        /// <summary>
        /// True from the parameterless constructor; the constructor taking a related command leaves
        /// it false until InitializeCounter is called.
        /// </summary>
        private bool _isCounterInitialized;

        #endregion members

        #region properties

        public JunctionCommand RelatedCommand
        {
            get { return _relatedCommand; }
            // Every assignment refreshes the display name, including those in the constructor and
            // in Clone.
            set
            {
                _relatedCommand = value;
                RefreshDisplayName();
            }
        }

        public bool IsCounterInitialized
        {
            get { return _isCounterInitialized; }
        }

        #endregion properties

        #region constructors

        public LabelCommand()
        {
            _isCounterInitialized = true;
        }

        public LabelCommand(JunctionCommand relatedCommand)
        {
            RelatedCommand = relatedCommand;
            // The handler detaches after the first rename, so only that rename updates the
            // RelatedName caption.
            RelatedCommand.NameChanged += RelatedCommand_NameChanged;
            PropItem<string> secondProp;
            if (relatedCommand is JumpCommand)
            {
                secondProp = new PropItem<string>
                {
                    Category = Resources.GmasScriptManager_DefaultPropertyCategory,
                    DisplayName = Resources.GmasScriptManager_LabelNameProperty_DisplayName,
                    IsReadOnly = true,
                    Name = "LabelName",
                    Type = EPropertyType.String
                };
            }
            else
            {
                secondProp = new PropItem<string>
                {
                    Category = Resources.GmasScriptManager_DefaultPropertyCategory,
                    DisplayName = string.Format(Resources.GmasScriptManager_RelatedNameProperty_DispalyName, RelatedCommand.Name),
                    IsReadOnly = true,
                    Name = "RelatedName",
                    Type = EPropertyType.String
                };
            }

            var propItemGroup = new ObservableCollectionPropItem();
            // The hidden Name property comes first and the LabelName or RelatedName property
            // second.
            propItemGroup.Add(new PropItem<string>
            {
                Category = Resources.GmasScriptManager_DefaultPropertyCategory,
                DisplayName = Resources.GmasScriptManager_NameProperty_DispalyName,
                IsReadOnly = true,
                Name = "Name",
                Type = EPropertyType.String,
                IsPropertyVisible = false
            });
            propItemGroup.Add(secondProp);

            PropertyList = propItemGroup;
        }

        #endregion constructors

        #region methods

        /// <summary>
        /// Called once the related command's counter is known: it refreshes the names, then writes
        /// Name into Name and LabelName and the related name plus counter into RelatedName, e.g.
        /// related Name Loop with counter 2 gives "Loop 2".
        /// </summary>
        public void InitializeCounter()
        {
            _isCounterInitialized = true;
            RefreshDisplayName();
            RefreshName();
            var nameProp = PropertyList.FirstOrDefault(x => x.Name == "Name");
            if (nameProp != null)
            {
                nameProp.SetValue(Name);
            }
            var relatedNameProp = PropertyList.FirstOrDefault(x => x.Name == "RelatedName");
            if (relatedNameProp != null)
            {
                relatedNameProp.SetValue(RelatedCommand.Name + " " + RelatedCommand.CommandCounter);
            }
            var labelNameProp = PropertyList.FirstOrDefault(x => x.Name == "LabelName");
            if (labelNameProp != null)
            {
                labelNameProp.SetValue(Name);
            }
        }

        public void RefreshName()
        {
            if (RelatedCommand != null)
            {
                // Resource key built from the related command's Name, e.g.
                // GmasLabelCommand_Loop_Name; LoopOnAxesCommand and JumpCommand skip this lookup
                // and use fixed resources.
                var key = string.Format("GmasLabelCommand_{0}_Name", RelatedCommand.Name);
                string predicate;
                if (RelatedCommand is LoopOnAxesCommand)
                {
                    predicate = Properties.Resources.GmasLabelCommand_LoopOnAxes_Name;
                }
                else if (RelatedCommand is JumpCommand)
                {
                    predicate = Properties.Resources.GmasLabelCommand_Jump_Name;
                }
                else
                {
                    predicate = Properties.Resources.ResourceManager.GetString(key);
                }
                // The chosen resource is a format string that receives CommandCounter as {0}; with
                // no related command the name is empty.
                Name = string.Format(predicate, RelatedCommand.CommandCounter);
            }
            else
            {
                Name = string.Empty;
            }
            // Listeners of CommandTitle are notified after either branch.
            OnPropertyChanged("CommandTitle");
        }

        public LabelCommand Clone(JunctionCommand relatedCommand)
        {
            // The copy is re-pointed to the given related command, and that setter then refreshes
            // the copy's display name.
            var retVal = (LabelCommand)Clone();
            retVal.RelatedCommand = relatedCommand;
            return retVal;
        }

        private void RelatedCommand_NameChanged(object sender, Core.Base.Elements.NamedElementEventArgs e)
        {
            var relatedNameProp = PropertyList.FirstOrDefault(x => x.Name == "RelatedName");
            if (relatedNameProp != null)
            {
                // The caption is rebuilt from the related command's new Name before the handler
                // detaches itself.
                relatedNameProp.DisplayName = string.Format(Resources.GmasScriptManager_RelatedNameProperty_DispalyName, RelatedCommand.Name);
            }
            RelatedCommand.NameChanged -= RelatedCommand_NameChanged;
        }

        #endregion methods
    }
}
