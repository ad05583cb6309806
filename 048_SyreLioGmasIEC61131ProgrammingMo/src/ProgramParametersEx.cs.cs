/*
 * Extends the base program-parameter type with an input, in/out or output attribute, so that a
 * group of parameters can be shown under a text label. Name is not stored; it is derived from
 * Attribute on each read through the converter below. For that reason, setting Attribute raises
 * change notifications for Name as well as Attribute. DataType and Dimension return fixed values.
 * The converter maps each attribute to its label and back.
 */
using System;
using System.ComponentModel;
using System.Windows.Data;

namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// Extend the program parameters class to include the attribute and convert it to a string
    /// </summary>
    public class ProgramParametersEx : ProgramParameters
    {
        private ProgramParameterAttribute attribute;

        /// <summary>
        /// Chains to the single-argument constructor, so the base is initialised before Attribute
        /// is set through its setter, which raises notifications.
        /// </summary>
        public ProgramParametersEx(ProgramModel program, ProgramParameterAttribute ppa) : this(program)
        {
            Attribute = ppa;
        }

        public ProgramParametersEx(ProgramModel program)
            : base(program)
        {
        }

        /// <summary>
        /// Program parameter attribute.
        /// </summary>
        public ProgramParameterAttribute Attribute
        {
            get { return attribute; }
            set
            {
                // Assigning the current value again returns here, so no change events fire.
                if (attribute == value)
                {
                    return;
                }

                attribute = value;
                // Name depends only on attribute, so listeners bound to Name must also be told it
                // changed.
                NotifyPropertyChanged(this, new PropertyChangedEventArgs("Name"));
                NotifyPropertyChanged(this, new PropertyChangedEventArgs("Attribute"));
            }
        }

        /// <summary>
        /// Attribute as string.
        /// </summary>
        public string Name
        {
            get
            {
                // The converter holds no state, so creating one per read has no effect on the
                // result.
                AttributeToTextConverter c = new AttributeToTextConverter();
                return (string) c.Convert(Attribute, null, null, null);
            }
        }

        /// <summary>
        /// no IL type for lists or parameters, takes an empty string.
        /// </summary>
        public string DataType
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// for overview only, always zero.
        /// </summary>
        public uint Dimension
        {
            get { return 0; }
        }
    }

    public class AttributeToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast throws if the value is null or not this enum type.
            var ppa = (ProgramParameterAttribute) value;

            switch (ppa)
            {
                case ProgramParameterAttribute.Input:
                    return "Inputs";
                case ProgramParameterAttribute.InOut:
                    return "In/Outs";
                // Input and InOut are matched explicitly; any other value, including an undefined
                // number, gives "Outputs".
                default: //ProgramParameterAttribute.Output:
                    return "Outputs";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var text = (string) value;

            switch (text)
            {
                case "Inputs":
                    return ProgramParameterAttribute.Input;
                case "In/Outs":
                    return ProgramParameterAttribute.InOut;
                // Any unmatched text, including null, gives Output, so "Outputs" maps back to
                // Output.
                default: //ProgramParameterAttribute.Output:
                    return ProgramParameterAttribute.Output;
            }
        }
    }
}
