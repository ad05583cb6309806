namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;

    using SyreLio.GmasIEC61131Programming.Model;
    using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

    /// <summary>
    /// The program properties dialog: the program's properties, its parameters, and the errors
    /// that keep the dialog from being confirmed (a program name that cannot be used, or a
    /// parameter in error).
    /// </summary>
    public class ProgramPropertiesViewModel : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        private readonly Dictionary<string, string> errors = new Dictionary<string, string>();
        private bool editParameters;

        public ProgramPropertiesViewModel(ProgramProperties programProperties)
        {
            ProgramProperties = programProperties;
            Parameters = new ProgramParametersViewModel(programProperties);
            Parameters.PropertyChanged += OnParametersViewModelChanged;
            if (programProperties.Parameters != null)
            {
                programProperties.Parameters.PropertyChanged += OnParameterChanged;
            }
            programProperties.PropertyChanged += OnProgramPropertyChanged;
            ValidateName();
        }

        public ProgramProperties ProgramProperties { get; private set; }

        public ProgramParametersViewModel Parameters { get; private set; }

        /// <summary>
        /// True when the dialog is opened to edit the parameters.
        /// </summary>
        public bool EditParameters
        {
            get { return editParameters; }
            set
            {
                editParameters = value;
                OnPropertyChanged("EditParameters");
            }
        }

        public bool IsReadOnly
        {
            get { return ProgramProperties.IsReadOnly; }
        }

        #region Validation

        private void OnProgramPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Name")
            {
                ValidateName();
            }
        }

        /// <summary>
        /// A parameter reports its errors when one of its properties changes.
        /// </summary>
        private void OnParameterChanged(object sender, PropertyChangedEventArgs e)
        {
            RaiseErrorsChanged("Parameters");
        }

        /// <summary>
        /// The tree is rebuilt after a parameter is added or removed.
        /// </summary>
        private void OnParametersViewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ParametersTreeModel")
            {
                RaiseErrorsChanged("Parameters");
            }
        }

        private void ValidateName()
        {
            string name = ProgramProperties.Name;
            string error = string.Empty;
            if (string.IsNullOrWhiteSpace(name))
            {
                error = Resources.ValidateName_Program_name_is_empty;
            }
            else if (name.Length > ProjectModel.MaxPouNameLength)
            {
                error = String.Format(Resources.ValidateName_Program_name_is_too_long, name);
            }
            else if (!Char.IsLetter(name[0]))
            {
                error = String.Format(Resources.Program_name_must_to_start_from_letter, name);
            }
            else if (name.IndexOfAny(new[] { ' ', '\t', '-', '+', '*', '/', '\\', '\'', '\"', '&', '~', '^', '<', '>', '[', ']', '(', ')', '!', '?', '.', ',', ':', ';' }) != -1)
            {
                error = String.Format(Resources.Program_name_have_invalid_symbol, name);
            }
            else if (ProgramProperties.IsNewProgram && ProgramProperties.IsSameProgramAlreadyExists())
            {
                error = String.Format(Resources.Program_name_already_exist, name);
            }

            if (string.IsNullOrEmpty(error))
            {
                errors.Remove("Name");
            }
            else
            {
                errors["Name"] = error;
            }
            RaiseErrorsChanged("Name");
        }

        #endregion

        #region INotifyDataErrorInfo

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public bool HasErrors
        {
            get { return errors.Count > 0; }
        }

        public IEnumerable GetErrors(string propertyName)
        {
            string error;
            if (string.IsNullOrEmpty(propertyName) || !errors.TryGetValue(propertyName, out error))
            {
                return null;
            }
            return new[] { error };
        }

        private void RaiseErrorsChanged(string propertyName)
        {
            var handler = ErrorsChanged;
            if (handler != null)
            {
                handler(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
