/*
 * Holds two colour tables for logged events, one keyed by event name and one by category name,
 * plus a flag that chooses which table GetColor reads. The constructor fills both tables with
 * built-in defaults and turns on category colouring. Clone gives a deep copy, so the copy's
 * colours can be edited without touching the source.
 */
using System;
using SyreLio.Settings.Model.Properties;
using SyreLio.GMASEventLogger.Model.Properties;

namespace SyreLio.GMASEventLogger.Model
{
    /// <summary>
    /// A new instance always starts with both tables filled, because the constructor calls both
    /// Create methods.
    /// </summary>
    public class ConfigureColorsModel : ICloneable
    {
        /// <summary>
        /// When true, GetColor reads CategoryColor and ignores eventName. When false, it reads
        /// EventColor and ignores categoryName.
        /// </summary>
        public bool SetCategoryColor
        {
            get;
            set;
        }

        public GdiParameters CategoryColor
        {
            get;
            set;
        }

        public GdiParameters EventColor
        {
            get;
            set;
        }

        /// <summary>
        /// Looks up the table with the dictionary indexer, so a name that has no entry throws
        /// KeyNotFoundException, and a null name throws ArgumentNullException. For example, with
        /// SetCategoryColor true and the default category table, passing the Error resource name
        /// gives that entry's Value string.
        /// </summary>
        public string GetColor(string eventName, string categoryName)
        {
            if (this.SetCategoryColor)
            {
                return this.CategoryColor[categoryName].Value;
            }
            return this.EventColor[eventName].Value;
        }

        /// <summary>
        /// Replaces the whole event table rather than merging into it, so any colours edited
        /// earlier are lost.
        /// </summary>
        public void CreateDefaultEventColors()
        {
            // The collection initializer calls Dictionary.Add for each entry, so two resource
            // names with the same text would throw ArgumentException here. Each ColorGdiParameter
            // parses its "#AARRGGBB" text into red, green and blue and drops the alpha digits. It
            // then rebuilds Value from an opaque colour.
            this.EventColor = new GdiParameters
            {
                {
                    SettingsModelResources.Async__Event, 
                    new ColorGdiParameter(SettingsModelResources.Async__Event, "#FFA1A8CC")
                },
                {
                    SettingsModelResources.Emergency_Event, 
                    new ColorGdiParameter(SettingsModelResources.Emergency_Event, "#FFC4858D")
                },
                {
                    SettingsModelResources.Motion_Ended,
                    new ColorGdiParameter(SettingsModelResources.Motion_Ended, "#FFA1BECC")
                },
                {
                    SettingsModelResources.Heartbeat_Event,
                    new ColorGdiParameter(SettingsModelResources.Heartbeat_Event, "#FFF28C9A")
                },
                {
                    SettingsModelResources.PDO_Received,
                    new ColorGdiParameter(SettingsModelResources.PDO_Received, "#FFFFE1CC")
                },
                {
                    SettingsModelResources.Home_Ended,
                    new ColorGdiParameter(SettingsModelResources.Home_Ended, "#FFB9A7C7")
                },
                {
                    SettingsModelResources.Touch_Probe_Ended,
                    new ColorGdiParameter(SettingsModelResources.Touch_Probe_Ended, "#FF91E2ED")
                },
                {
                    SettingsModelResources.Node_Error,
                    new ColorGdiParameter(SettingsModelResources.Node_Error, "#FFFC8B80")
                },
                {
                    SettingsModelResources.Stop_on_Limit,
                                    new ColorGdiParameter(SettingsModelResources.Stop_on_Limit, "#FF94B097")
                },
                {
                    SettingsModelResources.Table_Underflow,
                                    new ColorGdiParameter(SettingsModelResources.Table_Underflow, "#FFAAB38C")
                },
                {
                    SettingsModelResources.Node_Connected,
                                    new ColorGdiParameter(SettingsModelResources.Node_Connected, "#FF9BCCAC")
                },
                {
                    SettingsModelResources.Global_Async__Reply,
                    new ColorGdiParameter(SettingsModelResources.Global_Async__Reply, "#FFF590ED")
                },
                {
                    SettingsModelResources.Node_Init_Finished,
                    new ColorGdiParameter(SettingsModelResources.Node_Init_Finished, "#FFC297BE")
                },
                {
                    SettingsModelResources.Notification_Event, 
                    new ColorGdiParameter(SettingsModelResources.Notification_Event, "#FFDDE8AC")
                },
                {
                    SettingsModelResources.Error_Policy_Event, 
                    new ColorGdiParameter(SettingsModelResources.Error_Policy_Event, "#FFD95F5F")
                },
                {
                    SettingsModelResources.Maestro_Connected, 
                    new ColorGdiParameter(SettingsModelResources.Maestro_Connected, "#FFC1DED8")
                },
                {
                    SettingsModelResources.Maestro_Disconnected, 
                    new ColorGdiParameter(SettingsModelResources.Maestro_Disconnected, "#FFB7E8B9")
                },
                {
                    SettingsModelResources.Maestro_Moved_to_OP, 
                    new ColorGdiParameter(SettingsModelResources.Maestro_Moved_to_OP, "#FFD8F0CC")
                },
                {
                    SettingsModelResources.Maestro_Moved_to_Pre_OP, 
                    new ColorGdiParameter(SettingsModelResources.Maestro_Moved_to_Pre_OP, "#FFCFC9C7")
                }
            };
        }

        /// <summary>
        /// Replaces the category table in the same way as CreateDefaultEventColors, with one entry
        /// for each category resource name.
        /// </summary>
        public void CreateDefaultCategoryColors()
        {
            // Each key is the same string that is given as the parameter's key.
            // GdiParameters.Clone re-keys every entry by parameter.Key, so keys must match for
            // lookups to still work on a clone.
            this.CategoryColor = new GdiParameters
            {
                {
                    Resources.API, 
                    new ColorGdiParameter(Resources.API, "#FF89CA9E")
                },
                {
                    Resources.General, 
                    new ColorGdiParameter(Resources.General, "#FFF6AE5C")
                },
                {
                    Resources.Error, 
                    new ColorGdiParameter(Resources.Error, "#FFE51216")
                },
                {
                    Resources.Motion, 
                    new ColorGdiParameter(Resources.Motion, "#FF8593CA")
                },
                {
                    Resources.Notification, 
                    new ColorGdiParameter(Resources.Notification, "#FFBDB1A6")
                },
                {
                    Resources.Internally_Generated, 
                    new ColorGdiParameter(Resources.Internally_Generated, "#FFF0979B")
                }                
            };
        }

        public ConfigureColorsModel()
        {
            // Category colouring is the default, so GetColor needs a category name that is present
            // unless a caller clears this flag.
            this.SetCategoryColor = true;
            this.CreateDefaultEventColors();
            this.CreateDefaultCategoryColors();
        }

        /// <summary>
        /// Builds the copy through the default constructor, which first creates fresh default
        /// tables. The cloned tables then overwrite those defaults.
        /// </summary>
        public object Clone()
        {
            var clone = new ConfigureColorsModel
            {
                SetCategoryColor = this.SetCategoryColor
            };

            // GdiParameters.Clone creates a new dictionary and clones every ColorGdiParameter from
            // its Key and Value. Neither the copy nor the source shares parameter objects with the
            // other.
            clone.CategoryColor = this.CategoryColor.Clone() as GdiParameters;
            clone.EventColor = this.EventColor.Clone() as GdiParameters;

            return clone;
        }
    }
}
