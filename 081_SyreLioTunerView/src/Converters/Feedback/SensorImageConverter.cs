using System.Windows.Data;
using System;
using SyreLio.Tuner.Model.Feedback;
using System.Windows.Media.Imaging;

namespace SyreLio.Tuner.View.Converters.Feedback
{
    /// <summary>
    /// Maps a sensor ID to its picture in this assembly's Resources folder.
    /// </summary>
    public class SensorImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is SensorID)
            {
                string imageName = GetImageName((SensorID)value);

                // The image name must match a .png file there; an unlisted ID gives an empty name
                // and an image URI that resolves to no file.
                string uriString = "/SyreLio.Tuner.View;component/Resources/" + imageName + ".png";

                return new BitmapImage(new Uri(uriString, UriKind.RelativeOrAbsolute));
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Gives the image straight back; it does not turn it into a SensorID.
            return value;
        }

        private string GetImageName(SensorID sensorID)
        {
            switch (sensorID)
            {
                case SensorID.SSIAbsolute:
                case SensorID.NikonABoost:
                case SensorID.NikonASerial:
                case SensorID.TamagawaSerialAbsolute:
                case SensorID.HiperfaceAbsolute:
                case SensorID.LorvolinAbsolute:
                case SensorID.EntDAT2Absolute:
                case SensorID.RenishawSSI:
                case SensorID.GenericEnDat22:
                case SensorID.SanyoDenkiRS485:
                case SensorID.OnGoingSerialType6:
                case SensorID.OnGoingSerialType7:
                   // These are the serial sensors that share the common serial picture.
                   return "Serial";
                case SensorID.BISSAbsolute:
                case SensorID.NikonMSerial:
                case SensorID.SpecialB:
                case SensorID.AsynchronousSerial:
                case SensorID.GenericAbsoluteSerial:
                case SensorID.HeidehainFanucSerialInterface:
                case SensorID.MitsubishiSerialInterface:
                case SensorID.YaskawaSerialInterface:

                    // These serial types get the separate exclusive serial picture.
                    return "SerialExclusive";
                case SensorID.Encoder:
                case SensorID.Encoder12Bit:
                case SensorID.IncrementalEncoder:
                    return "Quad";
                case SensorID.PulseOnTimer2:
                case SensorID.PulseOnTimer3:
                    return "PulseAndDirection";
                case SensorID.AnalogFeedback1:
                    return "AnalogInput";
                case SensorID.Gurley:
                    return "Gurley";
                case SensorID.GantryMaster:
                    return "GantryMaster";
                case SensorID.ResolverEncoder:
                    return "Resolver";
                case SensorID.Sin_Cos:
                    return "SinCos";
                case SensorID.Hall:
                    return "HallsOnly";
                default:
                    return "";
            }
        }
    }
}
