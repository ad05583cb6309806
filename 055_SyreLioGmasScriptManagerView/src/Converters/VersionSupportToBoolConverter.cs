using System.Windows;
using System.Windows.Data;
using SyreLio.Target.Model.TargetDevices;
using System;
using SyreLio.Communication.Base;
using DraleLix.Common.EASComponents.Personality;
using PersonalitiesRepository = SyreLio.Target.Model.PersonalitiesRepository;

namespace SyreLio.GmasScriptManager.View.Converters
{
    /// <summary>
    /// Expects six bound values in this order: feature name, show-old-version flag, show-AE flag,
    /// show-drive flag, controller target, network target. Returns a Visibility despite the name.
    /// </summary>
    public class VersionSupportToBoolConverter : IMultiValueConverter
    {
        #region Implementation of IMultiValueConverter

        /// <summary>
        /// Converts source values to a value for the binding target. The data binding engine calls this method when it propagates the values from source bindings to the binding target.
        /// </summary>
        /// <returns>
        /// A converted value.If the method returns null, the valid null value is used.A return value of <see cref="T:System.Windows.DependencyProperty"/>.<see cref="F:System.Windows.DependencyProperty.UnsetValue"/> indicates that the converter did not produce a value, and that the binding will use the <see cref="P:System.Windows.Data.BindingBase.FallbackValue"/> if it is available, or else will use the default value.A return value of <see cref="T:System.Windows.Data.Binding"/>.<see cref="F:System.Windows.Data.Binding.DoNothing"/> indicates that the binding does not transfer the value or use the <see cref="P:System.Windows.Data.BindingBase.FallbackValue"/> or the default value.
        /// </returns>
        /// <param name="values">The array of values that the source bindings in the <see cref="T:System.Windows.Data.MultiBinding"/> produces. The value <see cref="F:System.Windows.DependencyProperty.UnsetValue"/> indicates that the source binding has no value to provide for conversion.</param><param name="targetType">The type of the binding target property.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // An unset or null feature name becomes empty, which later skips the personality
            // lookup entirely.
            string featureType = (values[0] != null && values[0] != DependencyProperty.UnsetValue) ? values[0].ToString(): String.Empty;

            // An unset flag counts as true, so a missing option never hides anything; a null flag
            // would fail the cast.
            bool showOldVersion = values[1] == DependencyProperty.UnsetValue || (bool)values[1];
            bool showAE = values[2] == DependencyProperty.UnsetValue || (bool)values[2];
            bool showGallerexDrive = values[3] == DependencyProperty.UnsetValue || (bool)values[3];

            MaestroTargetModel maestroTarget = values[4] as MaestroTargetModel;

            // With old versions hidden, CAN controllers are hidden whatever the feature.
            if (!showOldVersion && maestroTarget != null && maestroTarget.IsCanMaestro())
            {
                return Visibility.Collapsed;
            }

            // The network target is optional; without one, the AE and drive filters below never
            // apply.
            GMASNetworkTargetModel gmasNetwork = values[5] == DependencyProperty.UnsetValue ? null : values[5] as GMASNetworkTargetModel;

            if (!showAE && gmasNetwork != null && gmasNetwork.Parameters.Nnc == NNC.AE)
            {
                return Visibility.Collapsed;
            }

            // With the drive option off, the feature is hidden on any network that is not a
            // Gallerex drive.
            if (!showGallerexDrive && gmasNetwork != null && !gmasNetwork.IsGallerexDrive)
            {
                return Visibility.Collapsed;
            }

            // The firmware check runs only when a feature name and a known controller version are
            // both present; otherwise the feature stays visible.
            if (!String.IsNullOrEmpty(featureType) && maestroTarget != null && maestroTarget.Version != "Unknown")
            {
                var targetPersonality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.Controller, maestroTarget.Version) as DraleLix.GMAS.MMCLibDotNET.Personality.MaestroPersonality;

                // A personality that is missing, of another type or with no features listed hides
                // the feature instead of showing everything.
                if (targetPersonality == null || targetPersonality.FeaturesDictionary.Count == 0)
                {
                    return Visibility.Collapsed;
                }
                if (!targetPersonality.ContainesFeature(featureType))
                {
                    return Visibility.Collapsed;
                }
            }
            return Visibility.Visible;
        }

        /// <summary>
        /// Converts a binding target value to the source binding values.
        /// </summary>
        /// <returns>
        /// An array of values that have been converted from the target value back to the source values.
        /// </returns>
        /// <param name="value">The value that the binding target produces.</param><param name="targetTypes">The array of types to convert to. The array length indicates the number and types of values that are suggested for the method to return.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Visibility is only pushed to the view; it is never written back to the sources.
            throw new NotImplementedException();
        }

        #endregion
    }
}
