/*
 * Holds the input for adding script variables: a variable type, a name pattern and a quantity.
 * Data annotations on the pattern and quantity feed the validation base class.
 */
using System;
using System.Collections.Generic;
using SyreLio.Communication.GMAS.GMASScriptManager;
using SyreLio.Tools.Model.Properties;
using SyreLio.Core.WPF;
using System.ComponentModel.DataAnnotations;

namespace SyreLio.GmasScriptManager.Model
{
    public class GmasScriptAddVariablesModel : ValidationViewModelBase
    {
        private List<KeyValuePair<VariableType, string>> _variableTypes;

        public GmasScriptAddVariablesModel()
        {            
            // Only the `PathSelectHandle` type is offered, paired with its resource display text.
            // The constructor does not set `VariableType`, so it starts at the enum's default
            // value.
            _variableTypes = new List<KeyValuePair<VariableType, string>>();
            _variableTypes.Add(new KeyValuePair<VariableType, string>(VariableType.PathSelectHandle, Resources.VariableType_PathSelectHandle));

            // Defaults are a resource name pattern and a quantity of 1.
            NamePattern = Resources.VariableDefaultNamePattern;
            Quantity = 1;
        }

        public List<KeyValuePair<VariableType, string>> VariableTypes
        {
            get { return _variableTypes; }
        }

        public VariableType VariableType { get; set; }

        private string _namePattern;

        /// <summary>
        /// An empty or null pattern fails validation with the resource error message.
        /// </summary>
        [Required(AllowEmptyStrings = false, ErrorMessageResourceType = typeof(Resources),
                    ErrorMessageResourceName = "RequiredField_ErrorMessage")]
        public string NamePattern 
        { 
            get 
            {
                return _namePattern;
            } 
            set 
            {
                _namePattern = value;
                OnPropertyChanged("NamePattern", true);
            } 
        }

        private int _quantity;

        /// <summary>
        /// Values from 1 to 20 are valid.
        /// </summary>
        [Range(1, 20, ErrorMessageResourceType = typeof(Resources), ErrorMessageResourceName = "RangeVeribleQuantity_ErrorMessage")]
        public int Quantity 
        { 
            get
            {
                return _quantity;
            }
            set 
            {
                // The setter stores any value, such as 0 or 25. The `Range` attribute only lets
                // validation flag it, and passing `true` to `OnPropertyChanged` signals the base
                // class on each change.
                _quantity = value;
                OnPropertyChanged("Quantity", true);
            }                      
        }
    }
}
