/*
 * Validates a table of output-compare entries by checking that positions move strictly in the
 * direction of travel, and marks each entry's cells valid or invalid as it goes. It reads the axis
 * direction and the compare mode, through reflection, from other properties of the validated
 * object, using the names given to the constructor. In position-time mode only the first position
 * of each entry is checked. In position-on/position-off mode both positions form one running
 * sequence. After marking, the first entry with an invalid checked cell makes the whole table fail
 * with one message.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using SyreLio.ApplicationTools.Model.Properties;

namespace SyreLio.ApplicationTools.Model.OutputCompare
{
    public class ArrayValidationAttribute : ValidationAttribute
    {
        /// <summary>
        /// Direction and mode are held in fields on the attribute and overwritten on each
        /// validation call.
        /// </summary>
        private string _directionPropertyName;
        private string _modePropertyName;
        private OutputCompareAxisDirection _direction;
        private OutputCompareMode _mode;

        public OutputCompareAxisDirection Direction
        {
            get { return _direction; }
            set { _direction = value; }
        }

        public ArrayValidationAttribute(string directionPropName, string modePropName)
        {
            _directionPropertyName = directionPropName;
            _modePropertyName = modePropName;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            ObservableCollection<TableEntry> table = value as ObservableCollection<TableEntry>;
            // A null value, a value that is not this collection type, or an empty table passes
            // with no checks.
            if (table != null && table.Count > 0)
            {
                PropertyInfo property = GetProperty(_directionPropertyName, validationContext);
                // If the named property is not found, the field keeps the value from the previous
                // call or its default.
                if (property != null)
                {
                    _direction = (OutputCompareAxisDirection)(property.GetValue(validationContext.ObjectInstance, null));
                }

                property = GetProperty(_modePropertyName, validationContext);
                if (property != null)
                {
                    _mode = (OutputCompareMode)(property.GetValue(validationContext.ObjectInstance, null));
                }

                if (_mode == OutputCompareMode.TablePositionTime)
                {
                    switch (_direction)
                    {
                        // Bidirectional is checked the same way as Positive. Starting from
                        // int.MinValue accepts any first position above that minimum. Example:
                        // positions 10, 20, 15, 30 mark 15 invalid; lastPos does not advance past
                        // an invalid entry, so 30 is compared with 20 and is valid.
                        case OutputCompareAxisDirection.BiDirectional:
                        case OutputCompareAxisDirection.Positive:
                            int lastPos = int.MinValue;
                            foreach (TableEntry t in table)
                            {
                                if (lastPos >= t.Pos1)
                                {
                                    t.SetIsValid(false, 1, Resources.OC_ArrayValidation_PosIncOrder);
                                }
                                else
                                {
                                    t.SetIsValid(true, 1, string.Empty);
                                    lastPos = t.Pos1;
                                }
                            }
                            break;
                        case OutputCompareAxisDirection.Negative:
                            // lastPos is the variable declared in the case above, because a
                            // variable declared in a case section is in scope for the whole switch
                            // block. The check mirrors the positive case: positions must strictly
                            // decrease, starting from int.MaxValue.
                            lastPos = int.MaxValue;
                            foreach (TableEntry t in table)
                            {
                                if (lastPos <= t.Pos1)
                                {
                                    t.SetIsValid(false, 1, Resources.OC_ArrayValidation_PosDecOrder);
                                }
                                else
                                {
                                    t.SetIsValid(true, 1,string.Empty);
                                    lastPos = t.Pos1;
                                }
                            }
                            break;
                    }
                }else
                if (_mode == OutputCompareMode.TablePosOnPosOff)
                {
                    switch (_direction)
                    {
                        case OutputCompareAxisDirection.BiDirectional:
                        case OutputCompareAxisDirection.Positive:
                            int lastPos = int.MinValue;
                            foreach (TableEntry t in table)
                            {
                                // Pos1 must exceed the last accepted position, and Pos2 must
                                // exceed whatever was accepted just before it. Example: entries
                                // (10,20),(30,25) accept 10, 20 and 30, then mark 25 invalid
                                // because it is not above 30; the next entry continues from 30.
                                if (lastPos >= t.Pos1)
                                {
                                    t.SetIsValid(false, 1, Resources.OC_ArrayValidation_PosIncOrder);
                                }
                                else
                                {
                                    t.SetIsValid(true, 1, string.Empty);
                                    lastPos = t.Pos1;
                                }

                                if (lastPos >= t.Pos2)
                                {
                                    t.SetIsValid(false, 2, Resources.OC_ArrayValidation_PosIncOrder);
                                }
                                else
                                {
                                    t.SetIsValid(true, 2, string.Empty);
                                    lastPos = t.Pos2;
                                }
                            }
                            break;
                        case OutputCompareAxisDirection.Negative:
                            lastPos = int.MaxValue;
                            foreach (TableEntry t in table)
                            {
                                // Same chain as the positive case with strictly decreasing order;
                                // if Pos1 is rejected, Pos2 is compared with the previous accepted
                                // position.
                                if (lastPos <= t.Pos1)
                                {
                                    t.SetIsValid(false, 1, Resources.OC_ArrayValidation_PosDecOrder);
                                }
                                else
                                {
                                    t.SetIsValid(true, 1,string.Empty);
                                    lastPos = t.Pos1;
                                }
                                if (lastPos <= t.Pos2)
                                {
                                    t.SetIsValid(false, 2, Resources.OC_ArrayValidation_PosDecOrder);
                                }
                                else
                                {
                                    t.SetIsValid(true, 2, string.Empty);
                                    lastPos = t.Pos2;
                                }
                            }
                            break;
                       
                    }
                }
                // The result comes from the flags just set: in position-on/position-off mode an
                // entry fails if either cell is invalid, and in position-time mode only the first
                // cell counts. In any other mode no entry can fail.
                foreach (TableEntry t in table)
                {
                    if (_mode == OutputCompareMode.TablePosOnPosOff)
                    {
                        if (t.IsValid == false || t.IsValid2 == false)
                        {
                            return new ValidationResult(Resources.OC_ArrayValidation_PosInvalid);
                        }
                    }else
                    {
                        if (_mode == OutputCompareMode.TablePositionTime)
                        {
                            if (t.IsValid == false)
                            {
                                return new ValidationResult(Resources.OC_ArrayValidation_PosInvalid);
                            }
                        }
                    }
                }
            }
            return ValidationResult.Success;
        }

        private PropertyInfo GetProperty(string name, ValidationContext validationContext)
        {
            // Looks up a public property on the validated object's type; Type.GetProperty returns
            // null when the name does not exist.
            Type type = validationContext.ObjectType;
            return type.GetProperty(name);
        }

        /// <summary>
        /// The name argument is ignored, so the message never says which property failed.
        /// </summary>
        public override string FormatErrorMessage(string name)
        {
            return string.Format(Resources.OC_ArrayValidation_PosMustBeMonitonic);
        }
    }
}
