using SyreLio.Tuner.Model;
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace SyreLio.Tuner.View.Converters
{
    /// <summary>
    /// Chooses a system picture; Gantry and Planar axes override the motor type, others use the
    /// electromechanical type.
    /// </summary>
    public class SystemImageConverter : IMultiValueConverter
    {
        /// <summary>
        /// values[0] must be an AxisControlEnum and values[1] an ElectroMechanicalEnum; any other
        /// pair leaves imageName null and returns null.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string imageName = null;
            if (values[0] is AxisControlEnum && values[1] is ElectroMechanicalEnum)
            {
                switch ((AxisControlEnum)values[0])
                {
                    case AxisControlEnum.Gantry:
                       imageName = "GantrySystem";
                       break;
                    case AxisControlEnum.Planar:
                       imageName = "PlanarSystem";
                       break;
                    // Only axes that are neither Gantry nor Planar look at the electromechanical
                    // type.
                    default:
                        switch ((ElectroMechanicalEnum)values[1])
                        {
                            case ElectroMechanicalEnum.RotaryMotorRotaryLoad:
                                imageName = "RotaryMotor";
                                break;
                            case ElectroMechanicalEnum.RotaryMotorRotaryLoadWithGear:
                                imageName = "RotaryMotorWithGear";
                                break;
                            case ElectroMechanicalEnum.RotaryMotorLinearLoadBeltOrRackPinion:
                                imageName = "RotaryMotorWithBelt";
                                break;
                            case ElectroMechanicalEnum.RotaryMotorLinearLoadScrew:
                                imageName = "RotaryMotorWithLeadScrew";
                                break;
                            case ElectroMechanicalEnum.LinearMotorLinearLoad:
                                imageName = "LinearMotor";
                                break;
                            case ElectroMechanicalEnum.Wedge:
                                imageName = "LinearMotorWedge";
                                break;
                        }
                        break;
                }
            }
            if (!String.IsNullOrEmpty(imageName))
            {

               // This absolute pack URI loads from the SyreLio.Tuner.Model assembly, for example
               // Gantry gives ".../SyreLio.Tuner.Model;component/Resources/GantrySystem.png".
               Uri uri = new Uri(String.Format(@"pack://application:,,,/SyreLio.Tuner.Model;component/Resources/{0}.png",imageName), UriKind.RelativeOrAbsolute);

                return new BitmapImage(uri);
            }
            
            return null;
        }

        /// <summary>
        /// The binding is one-way only.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
