/*
 * View model behind an editor for a program's parameter list, exposed to a WPF tree grid through
 * bindable properties and four commands. Assigning ProgramProperties drives everything else: it
 * fills the data type list from the project database, builds a fresh ProgramParametersTreeModel
 * and selects a first parameter. Each edit (add, remove, move, attribute change) changes the
 * ProgramParameters collection first, then replaces the tree model and restores a selection
 * through SelectParameter. The commands are disabled whenever the project is missing, read-only or
 * connected, and the move commands work only inside the group of parameters that share the
 * selected parameter's attribute.
 */
namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.InteropServices;

    using SyreLio.Core.UI.WPF.TreeGrid.Tree;
    using SyreLio.GmasIEC61131Programming.Model;
    using SyreLio.GmasIEC61131Programming.Wrappers.K5;
    using Microsoft.Practices.Prism.Commands;
    #endregion

    /// <summary>
    /// Class ProgramParametersViewModel.
    /// </summary>
    public class ProgramParametersViewModel : INotifyPropertyChanged, IProjectContainer, IProjectModelContainer
    {
        #region Fields
        /// <summary>
        /// Holds add, remove, move up and move down, in that order; the command properties and
        /// RaiseCanExecute read this array by index.
        /// </summary>
        private DelegateCommand[] commands;
        /// <summary>
        /// The properties
        /// </summary>
        private ProgramProperties properties;

        /// <summary>
        /// The parameters tree model
        /// </summary>
        private ProgramParametersTreeModel parametersTreeModel;

        /// <summary>
        /// The selected item
        /// </summary>
        private TreeNode selectedItem;

        /// <summary>
        /// The selected parameter
        /// </summary>
        private ProgramParameter selectedParameter;

        /// <summary>
        /// The data type source
        /// </summary>
        private ObservableCollection<string> dataTypeComboSource;

        /// <summary>
        /// The attribute source
        /// </summary>
        private ObservableCollection<ProgramParameterAttribute> attributeComboSource;
        #endregion

        #region Constructor
        /// <summary>
        /// Builds the four commands and the fixed list of attribute choices (Input, InOut, Output),
        /// leaving ProgramProperties null until it is assigned.
        /// </summary>
        public ProgramParametersViewModel()
        {
            // Each command pairs an action with a can-execute check; the index of each entry must
            // match the getter that returns it.
            commands = new DelegateCommand[]
            {
                new DelegateCommand(AddParameter, CanAddParameter),
                new DelegateCommand(RemParameter, CanRemParameter),
                new DelegateCommand(MoveParameterUp, CanMoveParameterUp),
                new DelegateCommand(MoveParameterDown, CanMoveParameterDown)
            };
            attributeComboSource = new ObservableCollection<ProgramParameterAttribute>() { ProgramParameterAttribute.Input, ProgramParameterAttribute.InOut, ProgramParameterAttribute.Output };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgramParametersViewModel"/> class.
        /// </summary>
        public ProgramParametersViewModel(ProgramProperties pp)
            : this()
        {
            // Goes through the property setter so the data types, the tree and the first selection
            // are prepared exactly as on any later assignment.
            this.ProgramProperties = pp;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the properties.
        /// </summary>
        /// <value>The properties.</value>
        public ProgramProperties ProgramProperties
        {
            get { return this.properties; }
            set
            {
                // Notifications for ProgramProperties, Parameters and IsReadOnlyProject go out
                // before the data type list and the tree are rebuilt, so listeners that react at
                // once still see the previous tree.
                this.properties = value;
                this.OnPropertyChanged("ProgramProperties");
                this.OnPropertyChanged("Parameters");
                this.OnPropertyChanged("IsReadOnlyProject");
                // Yields an empty list when value is null, because PrepareDataTypes then skips the
                // database query.
                this.DataTypeComboSource = PrepareDataTypes(this.properties);
                this.ParametersTreeModel = new ProgramParametersTreeModel(this.properties);
                // Runs last, once the new tree exists, since it reads the first parameter from the
                // tree's children.
                this.SelectFirstParameter();
            }
        }

        /// <summary>
        /// Gets the parameters.
        /// </summary>
        /// <value>The parameters.</value>
        public ProgramParameters Parameters
        {
            get
            {
                // Gives null until properties are assigned; the commands and helpers below treat a
                // null Parameters as "nothing to edit".
                if (this.ProgramProperties == null)
                {
                    return null;
                }
                return this.properties.Parameters;
            }
        }

        /// <summary>
        /// Gets or sets the parameters tree model.
        /// </summary>
        /// <value>The parameters tree model.</value>
        public ProgramParametersTreeModel ParametersTreeModel
        {
            get { return this.parametersTreeModel; }
            set
            {
                // The previous model is disposed before it is replaced, so each rebuild in this
                // class releases the model it replaces.
                if (this.parametersTreeModel != null)
                {
                    this.parametersTreeModel.Dispose();
                }

                this.parametersTreeModel = value;
                this.OnPropertyChanged("ParametersTreeModel");
            }
        }

        /// <summary>
        /// Gets or sets the selected item.
        /// </summary>
        /// <value>The selected item.</value>
        public TreeNode SelectedItem
        {
            get { return this.selectedItem; }
            set
            {
                this.selectedItem = value;
                // A node whose Tag is not a ProgramParameter, such as a grouping node, leaves the
                // current parameter selected.
                if (this.SelectedItem != null)
                {
                    ProgramParameter selectedParameter = this.SelectedItem.Tag as ProgramParameter;
                    if (selectedParameter != null)
                    {
                        // Sets the property directly rather than calling SelectParameter, so
                        // SelectedParameterChanged is not raised for selections made from the
                        // tree.
                        this.SelectedParameter = selectedParameter;
                    }
                }

                this.OnPropertyChanged("SelectedItem");
                // The only place the commands re-query their can-execute state, because that state
                // depends on the selection.
                RaiseCanExecute();
            }
        }

        /// <summary>
        /// Gets or sets the selected parameter.
        /// </summary>
        /// <value>The selected parameter.</value>
        public ProgramParameter SelectedParameter
        {
            get { return this.selectedParameter; }
            set
            {
                this.selectedParameter = value;
                this.OnPropertyChanged("SelectedParameter");
                // Both names are raised because the attribute shown in the combo is read from the
                // selected parameter.
                this.OnPropertyChanged("SelectedParameterAttribute");
            }
        }

        /// <summary>
        /// Gets or sets the selected parameter attribute.
        /// </summary>
        /// <value>The selected parameter attribute.</value>
        public ProgramParameterAttribute SelectedParameterAttribute
        {
            // With no selection the combo shows Input, the same default that AddParameter uses.
            get { return (this.SelectedParameter == null) ? ProgramParameterAttribute.Input : this.SelectedParameter.Attribute; }
            set
            {
                if (this.SelectedParameter == null)
                {
                    return;
                }

                // Stays null when the new value equals the current attribute, so choosing the same
                // value does not rebuild the tree.
                ProgramParameter saveSelected = null;
                if (this.SelectedParameter.Attribute != value)
                {
                    saveSelected = this.SelectedParameter;
                }

                this.SelectedParameter.Attribute = value;
                this.OnPropertyChanged("SelectedParameterAttribute");

                if (saveSelected != null)
                {
                    // The tree is rebuilt after the attribute change so it reflects the
                    // parameter's new attribute; the parameter is then selected again.
                    this.ParametersTreeModel = new ProgramParametersTreeModel(this.properties);
                    this.SelectParameter(saveSelected);
                }
            }
        }

        /// <summary>
        /// Gets the attribute combo source.
        /// </summary>
        /// <value>The attribute combo source.</value>
        public ObservableCollection<ProgramParameterAttribute> AttributeComboSource
        {
            get
            {
                return this.attributeComboSource;
            }

            protected set
            {
                this.attributeComboSource = value;
                this.OnPropertyChanged("AttributeComboSource");
            }
        }

        /// <summary>
        /// Gets the data type combo source.
        /// </summary>
        /// <value>The data type combo source.</value>
        public ObservableCollection<string> DataTypeComboSource
        {
            get
            {
                return this.dataTypeComboSource;
            }

            protected set
            {
                this.dataTypeComboSource = value;
                this.OnPropertyChanged("DataTypeComboSource");
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is read only.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is read only; otherwise, <c>false</c>.
        /// </value>
        public bool IsReadOnlyProject
        {
            get
            {
                // True when there is no project at all, so every command stays disabled until a
                // project is reachable.
                return (this.Project == null || this.Project.ReadOnly || this.Project.IsProjectConnected);
            }
        }

        /// <summary>
        /// True when any parameter holds a validation error.
        /// </summary>
        public bool HasErrors
        {
            // Null entries in the collection are skipped rather than counted as errors.
            get { return this.Parameters != null && this.Parameters.Any(p => p != null && p.HasErrors); }
        }

        #region Commands + CanExecute + Execute
        /// <summary>
        /// Gets the add parameter command.
        /// </summary>
        /// <value>The add parameter command.</value>
        public DelegateCommand AddParameterCommand
        {
            get { return commands[0]; }
        }

        private void AddParameter()
        {
            if (this.Parameters == null)
            {
                return;
            }

            // The new parameter takes the attribute of the current selection, or Input when
            // nothing is selected.
            ProgramParameterAttribute newAttribute = this.SelectedParameter != null ? this.SelectedParameter.Attribute : ProgramParameterAttribute.Input;
            // Named through FindFreeName, so with param1 and param2 already present the new
            // parameter is called param3; its type starts as BOOL and its comment as empty.
            ProgramParameter newParam = new ProgramParameter(Project, 0, FindFreeName("param"), "", newAttribute, "BOOL", 0, 0);
            this.Parameters.Add(newParam);
            // The tree is recreated rather than updated in place, then the new parameter is
            // selected so the grid shows it.
            this.ParametersTreeModel = new ProgramParametersTreeModel(this.ProgramProperties);
            this.SelectParameter(newParam);
        }

        private bool CanAddParameter()
        {
            return (!this.IsReadOnlyProject);
        }

        /// <summary>
        /// Gets the remove parameter command.
        /// </summary>
        /// <value>The remove parameter command.</value>
        public DelegateCommand RemParameterCommand
        {
            get { return commands[1]; }
        }

        private void RemParameter()
        {
            if (this.Parameters == null || this.SelectedParameter == null)
            {
                return;
            }

            Parameters.Remove(this.SelectedParameter);
            this.ParametersTreeModel = new ProgramParametersTreeModel(this.ProgramProperties);
            // The removed parameter cannot stay selected, so selection falls back to the first
            // parameter of the rebuilt tree, or to null if none remain.
            this.SelectFirstParameter();
        }

        private bool CanRemParameter()
        {
            if (this.IsReadOnlyProject)
            {
                return false;
            }

            if (this.Parameters == null || this.Parameters.Count == 0)
            {
                return false;
            }

            // Besides the read-only check, a non-empty collection and a current selection are both
            // required.
            return (this.SelectedParameter != null);
        }

        /// <summary>
        /// Gets the move parameter UP command.
        /// </summary>
        /// <value>The move parameter UP command.</value>
        public DelegateCommand MoveParameterUpCommand
        {
            get { return commands[2]; }
        }

        private void MoveParameterUp()
        {
            if (this.Parameters == null || this.SelectedParameter == null)
            {
                return;
            }

            // Kept aside because rebuilding the tree does not carry the selection over; it is
            // restored after the move.
            ProgramParameter keepSelection = this.SelectedParameter;
            // The tree is rebuilt only when the collection reports that a move happened.
            if (this.Parameters.MoveParameterUp(keepSelection))
            {
                this.ParametersTreeModel = new ProgramParametersTreeModel(this.ProgramProperties);
                this.SelectParameter(keepSelection);
            }
        }

        private bool CanMoveParameterUp()
        {
            if (this.IsReadOnlyProject)
            {
                return false;
            }

            // Movement is judged within the subset that shares the selected parameter's attribute,
            // not within the whole list.
            ProgramParameters ppRoot = this.GetSelectedParameterScope();
            if (ppRoot == null)
            {
                return false;
            }

            int paramCount = ppRoot.Count;
            if (paramCount == 0)
            {
                return false;
            }

            int paramIndex = ppRoot.IndexOf(this.SelectedParameter);
            // Example: with three inputs and the third selected, IndexOf gives 2, so moving up is
            // allowed.
            return (paramIndex > 0);
        }

        /// <summary>
        /// Gets the move parameter down command.
        /// </summary>
        /// <value>The move parameter down command.</value>
        public DelegateCommand MoveParameterDownCommand
        {
            get { return commands[3]; }
        }

        private void MoveParameterDown()
        {
            if (this.Parameters == null || this.SelectedParameter == null)
            {
                return;
            }

            ProgramParameter keepSelection = this.SelectedParameter;
            if (this.Parameters.MoveParameterDown(keepSelection))
            {
                this.ParametersTreeModel = new ProgramParametersTreeModel(this.ProgramProperties);
                this.SelectParameter(keepSelection);
            }
        }

        private bool CanMoveParameterDown()
        {
            if (this.IsReadOnlyProject)
            {
                return false;
            }

            // Same scope rule as moving up: only the group matching the selected parameter's
            // attribute counts.
            ProgramParameters ppRoot = this.GetSelectedParameterScope();
            if (ppRoot == null)
            {
                return false;
            }

            int paramCount = ppRoot.Count;
            if (paramCount == 0)
            {
                return false;
            }

            int paramIndex = ppRoot.IndexOf(this.SelectedParameter);
            // Example: with three outputs and the third selected, index 2 is not below 3 - 1, so
            // moving down is refused.
            return (paramIndex < paramCount - 1);
        }
        #endregion
        #endregion

        #region IProject*Container Members
        /// <summary>
        /// Gets or sets the project.
        /// </summary>
        /// <value>The project.</value>
        public ProjectModel Project
        {
            get
            {
                // The project is held by the program properties; there is no separate field for it
                // here.
                return this.ProgramProperties == null ? null : this.ProgramProperties.Project;
            }
            set
            {
                // Ignored until ProgramProperties is assigned, since there is nowhere to store the
                // project.
                if (this.ProgramProperties == null)
                {
                    return;
                }

                this.ProgramProperties.Project = value;
                // Only ProgramProperties is announced, not IsReadOnlyProject, although the
                // read-only result depends on the project.
                this.OnPropertyChanged("ProgramProperties");
            }
        }

        /// <summary>
        /// Gets or sets the database client.
        /// </summary>
        /// <value>The database client.</value>
        public uint DatabaseClient
        {
            get
            {
                // Reports 0 when either the properties or their project is missing.
                return this.ProgramProperties == null || ProgramProperties.Project == null ? 0 : this.ProgramProperties.Project.DatabaseClient;
            }
            set
            {
                // Ignored when there is no project to receive the value.
                if (this.ProgramProperties == null || ProgramProperties.Project == null)
                {
                    return;
                }

                this.ProgramProperties.Project.DatabaseClient = value;
                this.OnPropertyChanged("ProgramProperties");
            }
        }

        /// <summary>
        /// Gets or sets the database project.
        /// </summary>
        /// <value>The database project.</value>
        public uint DatabaseProject
        {
            get
            {
                // Reports 0 when either the properties or their project is missing, like
                // DatabaseClient.
                return this.ProgramProperties == null || ProgramProperties.Project == null ? 0 : this.ProgramProperties.Project.DatabaseProject;
            }
            set
            {
                if (this.ProgramProperties == null || ProgramProperties.Project == null)
                {
                    return;
                }

                this.ProgramProperties.Project.DatabaseProject = value;
                this.OnPropertyChanged("ProgramProperties");
            }
        }
        #endregion

        #region INotifyPropertyChange Members
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first so that an unsubscribe between the null check
            // and the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Makes every command re-query its can-execute method so bound controls enable or disable
        /// themselves.
        /// </summary>
        public void RaiseCanExecute()
        {
            foreach (var item in this.commands)
            {
                item.RaiseCanExecuteChanged();
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Raised by SelectParameter, so listeners hear of selections made by this class after
        /// edits, not of clicks in the tree.
        /// </summary>
        public event EventHandler SelectedParameterChanged;

        protected virtual void FireSelectedParameterChanged()
        {
            EventHandler handler = this.SelectedParameterChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Selects a parameter.
        /// </summary>
        /// <param name="param">The parameter.</param>
        public void SelectParameter(ProgramParameter param)
        {
            // The property is set before the event fires, so handlers already read the new
            // selection.
            this.SelectedParameter = param;
            this.FireSelectedParameterChanged();
        }

        /// <summary>
        /// Selects the first parameter.
        /// </summary>
        private void SelectFirstParameter()
        {
            // Without a tree model there is nothing to pick, and the current selection is left as
            // it is.
            if (ParametersTreeModel == null || ParametersTreeModel.Children == null)
            {
                return;
            }

            // Takes the first child group that has any parameters; the loop returns on its first
            // pass, so only that group's first entry is used.
            var searchResult = this.ParametersTreeModel.Children.Where(paramsCollection => paramsCollection.Count > 0);
            foreach (var param in searchResult)
            {
                this.SelectParameter(param[0]);
                return;
            }

            // Reached when every group is empty, which clears the selection.
            this.SelectParameter(null);
        }

        private ProgramParameters GetSelectedParameterScope()
        {
            // Stays null when there is no selection or the attribute is not one of the three
            // handled, which makes both move checks return false.
            ProgramParameters ppRoot = null;
            if (this.Parameters != null && this.SelectedParameter != null)
            {
                switch (this.SelectedParameter.Attribute)
                {
                    case ProgramParameterAttribute.Input:
                        ppRoot = Parameters.GetInParameters();
                        break;
                    case ProgramParameterAttribute.InOut:
                        ppRoot = Parameters.GetInOutParameters();
                        break;
                    case ProgramParameterAttribute.Output:
                        ppRoot = Parameters.GetOutParameters();
                        break;
                    default:
                        break;
                }
            }

            return ppRoot;
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Finds the free name.
        /// </summary>
        /// <param name="name">The name to search.</param>
        /// <returns>Name extended with an index not used by any parameter</returns>
        public string FindFreeName(string name = "param")
        {
            // Counts from 1, so the first candidate is name followed by 1; Parameters must be
            // non-null, or the lookup throws a NullReferenceException.
            uint n = 1;
            // Each step tests one more suffix; the loop ends at the first suffix that no parameter
            // uses.
            while (this.Parameters.FindParameter(name + n) != null)
            {
                ++n;
            }

            return name + n;
        }

        /// <summary>
        /// Finds the free name for the specific attribute.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <param name="defName">The name of the parameter.</param>
        /// <returns>free name</returns>
        public string FindFreeName(ProgramParameterAttribute attribute, string defName = "param")
        {
            // Each of the three attributes uses its own fixed prefix, so defName matters only for
            // any other attribute value.
            switch (attribute)
            {
                case ProgramParameterAttribute.Input:
                    return this.FindFreeName("inParam");
                case ProgramParameterAttribute.Output:
                    return this.FindFreeName("outParam");
                case ProgramParameterAttribute.InOut:
                    return this.FindFreeName("inOutParam");
                default:
                    return this.FindFreeName(defName);
            }
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Prepares the data types collection.
        /// </summary>
        /// <param name="pp">The pp.</param>
        /// <returns>ObservableCollection&lt;System.String&gt;.</returns>
        public static ObservableCollection<string> PrepareDataTypes(ProgramProperties pp)
        {
            // Lets callers pass null properties; the project overload then returns an empty list.
            return PrepareDataTypes(pp == null ? (ProjectModel)null : pp.Project);
        }

        /// <summary>
        /// Prepares the data types collection.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <returns>ObservableCollection&lt;System.String&gt;.</returns>
        public static ObservableCollection<string> PrepareDataTypes(ProjectModel project)
        {
            ObservableCollection<string> dts = new ObservableCollection<string>();
            if (project != null)
            {
                // Passed by reference to each type description call; the loop does not read it.
                uint dwErr = 0;
                // The number of types is read first so the array can be sized before GetTypes
                // fills it with type identifiers.
                uint nbType = DBSrv.GetNbType(project.DatabaseClient, project.DatabaseProject);
                uint[] pdwTypes = new uint[nbType];
                DBSrv.GetTypes(project.DatabaseClient, project.DatabaseProject, pdwTypes);
                for (uint n = 0; n < nbType; ++n)
                {
                    // The description comes back as a pointer to an ANSI string, which is copied
                    // into a managed string here.
                    string dataType = Marshal.PtrToStringAnsi(DBSrv.GetTypeDesc(project.DatabaseClient, project.DatabaseProject, pdwTypes[n], ref dwErr));
                    // Blank descriptions and the placeholder "?type?" (compared without regard to
                    // case) are left out of the combo list.
                    if (!string.IsNullOrWhiteSpace(dataType) && string.Compare(dataType, "?type?", StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        dts.Add(dataType);
                    }
                }
            }

            return dts;
        }
        #endregion
    }
}
