/*
 * Maps a SensorID to a PNG in the view assembly's Resources folder. Many sensor ids share one
 * image name; for example, the serial encoders are split into a "Serial" group and a
 * "SerialExclusive" group. Convert builds a relative pack URI from the name returned by
 * GetImageName and loads it as a BitmapImage. ConvertBack hands back whatever value it receives.
 */
using System.Windows.Data;
using System;
using SyreLio.Tuner.Model.Feedback;
using System.Windows.Media.Imaging;

namespace SyreLio.Tuner.View.Converters.Feedback
{
    public class SensorImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is SensorID)
            {
                string imageName = GetImageName((SensorID)value);

                // For example, SensorID.EncoderQuadPortA gives
                // "/SyreLio.Tuner.View;component/Resources/Quad.png".
                string uriString = "/SyreLio.Tuner.View;component/Resources/" + imageName + ".png";

                // A new BitmapImage is created on each call, with no cache.
                return new BitmapImage(new Uri(uriString, UriKind.RelativeOrAbsolute));
            }
            // Values that are not SensorID produce null, so the bound image shows nothing.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        /// <summary>
        /// Several ids that fall through together share one returned name, so adding a sensor to an
        /// existing image only needs a new case label in the right group.
        /// </summary>
        private string GetImageName(SensorID sensorID)
        {
            switch (sensorID)
            {
                case SensorID.SerialAbsoluteSSIPortA:
                case SensorID.NikonABoost:
                case SensorID.NikonASerial:
                case SensorID.SerialAbsoluteTamagawaPortA:
                case SensorID.SerialAbsoluteHiperface:
                case SensorID.SerialAbsoluteLorvolinPortA:
                case SensorID.SerialAbsoluteEnDatPortA:
                case SensorID.RenishawSSI:
                case SensorID.SerialAbsoluteEnDat22:
                case SensorID.SerialAbsoluteSanyoPortA:
                case SensorID.OnGoingSerialType6:
                case SensorID.OnGoingSerialType7:
                   // These serial ids all share the "Serial" image.
                   return "Serial";
                case SensorID.SerialAbsoluteBiSSPortA:
                case SensorID.NikonMSerial:
                case SensorID.SpecialB:
                case SensorID.AsynchronousSerial:
                case SensorID.SerialAbsoluteBiSSGeneralPortA:
                case SensorID.HeidehainFanucSerialInterface:
                case SensorID.MitsubishiSerialInterface:
                case SensorID.SerialAbsoluteYaskawaPortA:

                    // These serial ids use the separate "SerialExclusive" image instead of
                    // "Serial".
                    return "SerialExclusive";
                case SensorID.EncoderQuadPortB:
                case SensorID.EncoderQuadPortARestricted:
                case SensorID.EncoderQuadPortA:
                    return "Quad";
                case SensorID.PulseAndDirectionPortB:
                case SensorID.PulseAndDirectionPortA:
                    return "PulseAndDirection";
                case SensorID.AnalogInputNumber1:
                    return "AnalogInput";
                case SensorID.VirtualAbsoluteGurleyPortB:
                    return "Gurley";
                case SensorID.GantryMaster:
                    return "GantryMaster";
                case SensorID.ResolverPortB:
                    return "Resolver";
                case SensorID.AnalogSinCosPortB:
                    return "SinCos";
                case SensorID.HallsOnlyPortA:
                    return "HallsOnly";
                default:
                    // Ids not listed give an empty name, so Convert still builds a URI, ending in
                    // "/Resources/.png".
                    return "";
            }
        }
    }
}
