using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Reflection;
using System.Resources;
using System.Windows.Media;
using System.Windows.Markup;
using Common.Logging;

namespace SyreLio.Core.UI.WPF.Converters
{
    /// <summary>
    /// Maps an icon name to an image: names found in the SyreLio.Resources resource index load
    /// from that assembly, any other name is looked up as a PNG in the user's Device Icons folder.
    /// </summary>
    public class ConvertNameToImage : IValueConverter
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ConvertNameToImage));
        private static Dictionary<String, Assembly> _resourceDictionary = null;

        #region IValueConverter Members

        /// <summary> 
        /// Convert from IconName to an image source
        /// </summary> 
        /// <param name="value">IconName</param> 
        /// <param name="targetType">type param is ignored</param> 
        /// <param name="parameter">param is ignored</param> 
        /// <param name="culture">param is ignored</param> 
        /// <returns>image source, or null</returns> 
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var name = value as String;
            if (!String.IsNullOrEmpty(name))
            {
                // A name missing from the resource index is treated as a custom device icon, so a
                // misspelled built-in icon is looked for on disk and ends as null.
                bool isCustomDeviceIcon = !ResourceExists(name);
                if (!String.IsNullOrEmpty(name))
                {
                    string path;
                    if (isCustomDeviceIcon)
                    {
                        var localApp = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                        // Custom icons are stored by name plus ".png", so "Axis1" resolves to
                        // "...\SyreLio\Application Studio\Device Icons\Axis1.png".
                        path = Path.Combine(localApp, @"SyreLio\Application Studio\", @"Device Icons", name + ".png");
                        // Returning null here leaves the bound image empty instead of logging an
                        // error for every missing custom icon.
                        if (!File.Exists(path))
                            return null;
                    }
                    else
                    {
                        path = @"pack://application:,,,/SyreLio.Resources;component/" + name;
                    }

                    try
                    {
                        ImageSourceConverter imageSourceConverter = new ImageSourceConverter();
                        return imageSourceConverter.ConvertFromString(path);
                    }
                    catch (Exception)
                    {
                        // Conversion failures are logged and the method falls through to null, so
                        // a bad icon never raises from the binding.
                        log.Error(String.Format("can not convert '{0}' to image", path));
                    }
                }
            }
            return null;
        }

        /// <summary> 
        /// ConvertBack is not supported
        /// </summary> 
        /// <param name="value">param is ignored</param> 
        /// <param name="targetType">type param is ignored</param> 
        /// <param name="parameter">param is ignored</param> 
        /// <param name="culture">param is ignored</param> 
        /// <returns>null</returns> 
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion

        private bool ResourceExists(String resourceName)
        {
            // The index is built once, on first use, from the assemblies loaded at that moment;
            // resource assemblies loaded later are not added.
            if (_resourceDictionary == null)
            {
                _resourceDictionary = new Dictionary<string, Assembly>();
                var assemblies = AppDomain.CurrentDomain.GetAssemblies();
                foreach (var assembly in assemblies)
                {
                    if (assembly.FullName.StartsWith("SyreLio.Resources"))
                    {
                        var resources = assembly.GetManifestResourceNames();
                        foreach (string resource in resources)
                        {
                            var resourceSet = new ResourceSet(assembly.GetManifestResourceStream(resource));
                            foreach (System.Collections.DictionaryEntry dictionaryEntry in resourceSet)
                            {
                                // Add throws on a duplicate key, so two resource entries with the
                                // same name stop the index build.
                                _resourceDictionary.Add(dictionaryEntry.Key.ToString(),assembly);
                            }
                        }
                    }
                }
            }
            // The name is lower-cased before the lookup because the keys are compared as stored,
            // case-sensitively.
            return _resourceDictionary.ContainsKey(resourceName.ToLower());
        }
    }
}
