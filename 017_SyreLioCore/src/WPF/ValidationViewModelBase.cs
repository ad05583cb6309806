using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace SyreLio.Core.WPF
{
    /// <summary>
    /// View model base checking the data annotation rules ([Required], [Range] ...) of its
    /// properties for WPF validation (IDataErrorInfo). A property is checked again when it is
    /// announced with OnPropertyChanged(name, true); binding conversion errors counted by
    /// ValidationExceptionBehavior are added through ValidationExceptionsChanged.
    /// </summary>
    public class ValidationViewModelBase : INotifyPropertyChanged, IDataErrorInfo
    {
        private readonly Dictionary<string, string> errors = new Dictionary<string, string>();
        private int validationExceptionsCount;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the number of binding conversion errors reported by the view.
        /// </summary>
        public int ValidationExceptionsCount
        {
            get { return validationExceptionsCount; }
        }

        /// <summary>
        /// Gets whether no rule is broken and the view holds no conversion error.
        /// </summary>
        public bool IsValid
        {
            get { return errors.Count == 0 && validationExceptionsCount == 0; }
        }

        /// <summary>
        /// Gets all rule errors, one a line.
        /// </summary>
        public string Error
        {
            get { return string.Join("\n", errors.Values); }
        }

        /// <summary>
        /// Gets the rule error of a property, or null when it is valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                Validate(columnName);
                string error;
                return errors.TryGetValue(columnName, out error) ? error : null;
            }
        }

        /// <summary>
        /// Called by ValidationExceptionBehavior with the current count of conversion errors.
        /// </summary>
        public void ValidationExceptionsChanged(int count)
        {
            validationExceptionsCount = count;
            OnPropertyChanged("ValidationExceptionsCount");
            OnPropertyChanged("IsValid");
        }

        /// <summary>
        /// Announces a property change; with validate set the property's rules are checked first.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName, bool validate = false)
        {
            if (validate)
            {
                bool wasValid = IsValid;
                Validate(propertyName);
                if (wasValid != IsValid)
                {
                    RaisePropertyChanged("IsValid");
                }
            }

            RaisePropertyChanged(propertyName);
        }

        private void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void Validate(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return;
            }

            var property = GetType().GetProperty(propertyName);
            if (property == null || property.GetIndexParameters().Length > 0 || !property.CanRead)
            {
                return;
            }

            var results = new List<ValidationResult>();
            var context = new ValidationContext(this, null, null) { MemberName = propertyName };
            bool valid;
            try
            {
                valid = Validator.TryValidateProperty(property.GetValue(this, null), context, results);
            }
            catch (InvalidOperationException)
            {
                // DataAnnotations throws on a failed check whose message is empty: it is the
                // property's error all the same, named by the property.
                valid = false;
            }

            if (valid)
            {
                errors.Remove(propertyName);
            }
            else
            {
                errors[propertyName] = results.Count > 0 ? string.Join("\n", results.Select(r => r.ErrorMessage)) : propertyName;
            }
        }
    }
}
