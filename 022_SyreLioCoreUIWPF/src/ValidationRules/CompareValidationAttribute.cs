/*
 * Validation attribute that compares an int value with either another int property of the
 * validated object or a fixed value. The constructor used decides the mode: a non-empty PropName
 * selects the property comparison, which supports the four greater-than and less-than actions,
 * while the fixed-value mode supports GreaterThan, GreaterThanOrEqual and NotEqual. Any other
 * action passes. The message from the latest call is kept in _lastError, which the base
 * FormatErrorMessage returns.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Reflection;

namespace SyreLio.Core.UI.WPF.ValidationRules
{
    public class CompareValidationAttribute : ValidationAttributeBase
    {
        #region Fields
        private ExpressionType _compareAction;
        private string _propName;
        private object _compareValue;
        #endregion

        #region Properties
        public ExpressionType CompareAction
        {
            get { return _compareAction; }
            set { _compareAction = value; }
        }

        public string PropName
        {
            get { return _propName; }
            set { _propName = value; }
        }

        public object CompareValue
        {
            get { return _compareValue; }
            set { _compareValue = value; }
        }
        #endregion

        #region Ctor
        /// <summary>
        /// A string argument picks this overload, so a string is always taken as a property name,
        /// never as a compare value.
        /// </summary>
        public CompareValidationAttribute(string propName, ExpressionType action)
        {
            PropName = propName;
            CompareAction = action;
        }

        public CompareValidationAttribute(object cmpVal, ExpressionType action)
        {
            CompareValue = cmpVal;
            CompareAction = action;
        }
        #endregion

        #region Implementation
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            string error = null;

            // value must be a boxed int; any other type, or null, makes this unboxing throw.
            var actualValue = (int)value;
            if (!string.IsNullOrEmpty(PropName))
            {
                PropertyInfo propToCompare = GetProperty(PropName, validationContext);
                // An unknown property name leaves error null, so the value passes.
                if (propToCompare != null)
                {
                    // The other property must hold an int as well. Example: GreaterThan with value
                    // 5 and the property at 5 fails, since 5 <= 5.
                    var compareValue = (int)propToCompare.GetValue(validationContext.ObjectInstance, null);
                    switch (CompareAction)
                    {
                        case ExpressionType.GreaterThan:
                            if (actualValue <= compareValue)
                            {
                                error = string.Format("The value must be greater than '{0}'", PropName);
                            }
                            break;

                        case ExpressionType.GreaterThanOrEqual:
                            if (actualValue < compareValue)
                            {
                                error = string.Format("The value must be greater than or equal to '{0}' ", PropName);
                            }
                            break;

                        case ExpressionType.LessThan:
                            if (actualValue >= compareValue)
                            {
                                error = string.Format("The value must be less than '{0}' ", PropName);
                            }
                            break;

                        case ExpressionType.LessThanOrEqual:
                            if (actualValue > compareValue)
                            {
                                error = string.Format("The value must be less than or equal to '{0}' ", PropName);
                            }
                            break;
                    }
                }
            }
            else
            {
                // CompareValue must be a boxed int here, even for NotEqual.
                var compareValue = (int)CompareValue;
                switch (CompareAction)
                {
                    case ExpressionType.GreaterThan:
                        if (actualValue <= compareValue)
                        {
                            error = string.Format("The value needs to be Greater Than  '{0}' ", CompareValue);
                        }
                        break;

                    case ExpressionType.GreaterThanOrEqual:
                        if (actualValue <compareValue)
                        {
                            error = string.Format("The value needs to be Greater or Equal Than  '{0}' ", CompareValue);
                        }
                        break;

                    case ExpressionType.NotEqual:
                        // Both sides are boxed ints at this point, so Equals compares the numbers;
                        // value 0 against CompareValue 0 fails.
                        if (value.Equals(CompareValue))
                        {
                            error = string.Format("The value can not be  '{0}' ", CompareValue);
                        }
                        break;
                }
            }

            // _lastError is set or cleared on every call, so FormatErrorMessage always reports the
            // latest result.
            if (!string.IsNullOrEmpty(error))
            {
                _lastError = error;
                return new ValidationResult(error);
            }

            _lastError = null;
            return ValidationResult.Success;
        }
        #endregion
    }
}
