/*
 * Holds the IEC programming options stored in three INI files (K5GDI.ini, K5GUI.ini and
 * Prefix.ini) under a per-user data folder. Each file is loaded into a GdiParameters collection,
 * and individual entries are exposed as typed properties. Initialize must run before ReadSettings
 * or WriteSettings because it fixes the three file paths from IECRoot. Getters read the in-memory
 * collections and store a default when an entry is absent, so merely reading options can add
 * entries that the next WriteSettings persists. Apply writes all three files and then publishes
 * UpdateSettingsModelEvent carrying this instance.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using SyreLio.Core.Base.Prism;
using SyreLio.Settings.Model.Resources;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;

namespace SyreLio.Settings.Model
{
    [Serializable]
    public class GmasIECProgrammingSettings : CategoryItem, ICloneable
    {
        #region Private Fields

        private string gdiPath;
        private string guiPath;
        private string prefixPath;

        #endregion

        #region Constructors

        /// <summary>
        /// Loads the current file contents immediately, so a new instance reflects what is on disk.
        /// </summary>
        public GmasIECProgrammingSettings()
            : base("GmasIECProgrammingSettings")
        {
            this.Initialize();
            this.ReadSettings();
        }

        /// <summary>
        /// The paths are recomputed through Initialize rather than copied, and each collection goes
        /// through its own Clone; a null collection stays null.
        /// </summary>
        public GmasIECProgrammingSettings(GmasIECProgrammingSettings value)
            : base(value.ID)
        {
            this.Initialize();
            this.DisplayName = value.DisplayName;
            this.Description = value.Description;
            this.GdiParams = value.GdiParams == null ? null : (GdiParameters)value.GdiParams.Clone();
            this.GuiParams = value.GuiParams == null ? null : (GdiParameters)value.GuiParams.Clone();
            this.PrefixParams = value.PrefixParams == null ? null : (GdiParameters)value.PrefixParams.Clone();
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Re-reads all three files into this instance before copying. Both the clone and this
        /// object therefore lose any in-memory edits not yet written by WriteSettings.
        /// </summary>
        public object Clone()
        {
            this.ReadSettings();
            return new GmasIECProgrammingSettings(this);
        }

        #endregion

        #region Public Methods

        protected void Initialize()
        {
            this.gdiPath = Path.Combine(this.IECRoot, "K5GDI.ini");
            this.guiPath = Path.Combine(this.IECRoot, "K5GUI.ini");
            this.prefixPath = Path.Combine(this.IECRoot, "Prefix.ini");
        }

        /// <summary>
        /// Replaces the three collections outright with whatever GdiParameters.ReadParameters
        /// returns for each path.
        /// </summary>
        public void ReadSettings()
        {
            this.GdiParams = GdiParameters.ReadParameters(this.gdiPath);
            this.GuiParams = GdiParameters.ReadParameters(this.guiPath);
            this.PrefixParams = GdiParameters.ReadParameters(this.prefixPath);
        }

        /// <summary>
        /// Each collection is written only if it is present, so a null collection leaves its file
        /// untouched.
        /// </summary>
        public void WriteSettings()
        {
            if (this.GdiParams != null)
            {
                this.GdiParams.WriteParameters(this.gdiPath);
            }

            if (this.GuiParams != null)
            {
                this.GuiParams.WriteParameters(this.guiPath);
            }

            if (this.PrefixParams != null)
            {
                this.PrefixParams.WriteParameters(this.prefixPath);
            }
        }

        /// <summary>
        /// Writing comes first, so the files already hold the new values when subscribers receive
        /// the event.
        /// </summary>
        public void Apply()
        {
            this.WriteSettings();
            Messenger.Instance.GetEvent<UpdateSettingsModelEvent>().Publish(this);
        }

        #endregion

        #region Properties

        [XmlIgnore]
        public GdiParameters GdiParams { get; set; }

        [XmlIgnore]
        public GdiParameters GuiParams { get; set; }

        [XmlIgnore]
        public GdiParameters PrefixParams { get; set; }

        [XmlIgnore]
        public string IECRoot
        {
            get
            {
                // Resolves to LocalApplicationData\SyreLio\Application Studio\IEC61131 Data for
                // the current user.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SyreLio\\Application Studio\\", "IEC61131 Data");
            }
        }

        /// <summary>
        /// Sits inside IECRoot, as the HwDef subfolder of the IEC61131 Data folder.
        /// </summary>
        [XmlIgnore]
        public string HwDefRoot
        {
            get
            {
                return Path.Combine(this.IECRoot, "HwDef");
            }
        }

        /// <summary>
        /// The getter defaults to false and stores that default into GuiParams if the entry is
        /// missing. The setter requires GuiParams to be non-null.
        /// </summary>
        [XmlIgnore]
        public bool PromptBeforeRunning
        {
            get
            {
                return this.GetBooleanValue("DisplayOptions", "PromptBeforeRunning", false, GuiParams);
            }

            set
            {
               this.GuiParams.SetParameter(new BooleanGdiParameter("DisplayOptions", "PromptBeforeRunning", value));
            }
        }

        /// <summary>
        /// Stored as "1" or "0", and only a parsed value of exactly 1 reads as true. So "2" reads
        /// false, while an unparsable value such as "yes" falls back to the default 1 and reads
        /// true.
        /// </summary>
        [XmlIgnore]
        public bool RenameVarInFiles
        {
            get
            {
                return GetUIntValue("SETTINGS", "RENAMEVARINFILES", 1, GdiParams) == 1;
            }

            set
            {
                this.GdiParams.SetParameter(new GdiParameter("SETTINGS", "RENAMEVARINFILES", (value ? 1 : 0).ToString(CultureInfo.InvariantCulture)));
            }
        }

        [XmlIgnore]
        public bool ShowLineNumbersInST
        {
            get
            {
                return GetUIntValue("SETTINGS", "SHOWSTLINE", 1, GdiParams) == 1;
            }

            set
            {
                this.GdiParams.SetParameter(new GdiParameter("SETTINGS", "SHOWSTLINE", (value ? 1 : 0).ToString(CultureInfo.InvariantCulture)));
            }
        }

        [XmlIgnore]
        public bool ShowGrid
        {
            get
            {
                return this.GetBooleanValue("DisplayOptions", "ShowGrid", true, GuiParams);
            }

            set
            {
               this.GuiParams.SetParameter(new BooleanGdiParameter("DisplayOptions", "ShowGrid", value));
            }
        }

        [XmlIgnore]
        public bool ShowVariablesEditor
        {
            get
            {
                return this.GetBooleanValue("DisplayOptions", "ShowVariablesEditor", true, GuiParams);
            }

            set
            {
               this.GuiParams.SetParameter(new BooleanGdiParameter("DisplayOptions", "ShowVariablesEditor", value));
            }
        }

        [XmlIgnore]
        public bool FindPouInTheTree
        {
            get
            {
                return this.GetBooleanValue("DisplayOptions", "FindPouInTheTree", true, GuiParams);
            }

            set
            {
               this.GuiParams.SetParameter(new BooleanGdiParameter("DisplayOptions", "FindPouInTheTree", value));
            }
        }

        [XmlIgnore]
        public bool AutoDeclareInstance
        {
            get
            {
                return GetUIntValue("SETTINGS", "AUTODECLAREINST", 1, GdiParams) == 1;
            }

            set
            {
                this.GdiParams.SetParameter(new GdiParameter("SETTINGS", "AUTODECLAREINST", (value ? 1 : 0).ToString(CultureInfo.InvariantCulture)));
            }
        }

        /// <summary>
        /// Unlike the other SETTINGS flags here, the default is 0, so a missing entry reads false
        /// and is stored as "0".
        /// </summary>
        [XmlIgnore]
        public bool PromptInstance
        {
            get
            {
                return GetUIntValue("SETTINGS", "PROMPTINSTANCE", 0, GdiParams) == 1;
            }

            set
            {
                this.GdiParams.SetParameter(new GdiParameter("SETTINGS", "PROMPTINSTANCE", (value ? 1 : 0).ToString(CultureInfo.InvariantCulture)));
            }
        }

        /// <summary>
        /// Returns the stored parameter object itself rather than a copy of its value. A missing
        /// entry is created with the value "0".
        /// </summary>
        [XmlIgnore]
        public TooltipGdiParameter TooltipEdit
        {
            get
            {
                return this.GetTooltipValue("Settings", "TooltipEdit");
            }
        }

        [XmlIgnore]
        public TooltipGdiParameter TooltipDebug
        {
            get
            {
                return this.GetTooltipValue("Settings", "TooltipDebug");
            }
        }

        [XmlIgnore]
        public FontGdiParameter TextualFont
        {
            get
            {
                return this.GetFontValue("GDIGlobal", "FontText");
            }
        }

        /// <summary>
        /// A missing entry is created as "Arial,10", chosen in GetFontValue from this key.
        /// </summary>
        [XmlIgnore]
        public FontGdiParameter GraphicalFont
        {
            get
            {
                return this.GetFontValue("GDIGlobal", "FontGraphical");
            }
        }

        /// <summary>
        /// Read from and written to the Prefix.ini collection, defaulting to true.
        /// </summary>
        [XmlIgnore]
        public bool UsePrefixes
        {
            get
            {
                return this.GetBooleanValue("PREFIX", "USEPREFIX", true, PrefixParams);
            }

            set
            {
                this.PrefixParams.SetParameter(new BooleanGdiParameter("PREFIX", "USEPREFIX", value));
            }
        }
        #endregion

        #region Overrides of object

        /// <summary>
        /// Two instances are equal only if all three collections are non-null on both sides, with
        /// matching counts. Every parameter on this side must also match the entry under the same
        /// ExtendedKey on the other side through GdiParameter's operator. That operator compares
        /// values only, so "1" against "0" under the same key makes the result false, while
        /// differing case does not.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (this.GetType() != obj.GetType())
            {
                return false;
            }

            GmasIECProgrammingSettings other = (GmasIECProgrammingSettings)obj;

            if (this.GdiParams == null || other.GdiParams == null || this.GdiParams.Count != other.GdiParams.Count)
            {
                return false;
            }

            if (this.GuiParams == null || other.GuiParams == null || this.GuiParams.Count != other.GuiParams.Count)
            {
                return false;
            }

            if (this.PrefixParams == null || other.PrefixParams == null || this.PrefixParams.Count != other.PrefixParams.Count)
            {
                return false;
            }

            // Pairs each local parameter with the other side's entry of the same ExtendedKey. The
            // != operator counts a null lookup result as different from a non-null parameter.
            if ((from param in this.GdiParams.Select(pair => pair.Value) select new { param1 = param, param2 = other.GdiParams.GetParameter(param.ExtendedKey) } into b where b.param1 != b.param2 select b.param1).Any())
            {
                return false;
            }

            if ((from param in this.GuiParams.Select(pair => pair.Value) select new { param1 = param, param2 = other.GuiParams.GetParameter(param.ExtendedKey) } into b where b.param1 != b.param2 select b.param1).Any())
            {
                return false;
            }

            if ((from param in this.PrefixParams.Select(pair => pair.Value) select new { param1 = param, param2 = other.PrefixParams.GetParameter(param.ExtendedKey) } into b where b.param1 != b.param2 select b.param1).Any())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Adds the collections' own hash codes, skipping any that are null. In the default
        /// unchecked context the int sum wraps on overflow instead of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 0;

            if (this.GdiParams != null)
            {
                hash += this.GdiParams.GetHashCode();
            }

            if (this.GuiParams != null)
            {
                hash += this.GuiParams.GetHashCode();
            }

            if (this.PrefixParams != null)
            {
                hash += this.PrefixParams.GetHashCode();
            }

            return hash;
        }

        #endregion

        #region Operators

        /// <summary>
        /// Object.Equals with null keeps the null checks from re-entering this operator.
        /// </summary>
        public static bool operator ==(GmasIECProgrammingSettings objA, GmasIECProgrammingSettings objB)
        {
            if (Object.Equals(objA, null) && Object.Equals(objB, null))
            {
                return true;
            }

            if (Object.Equals(objA, null) || Object.Equals(objB, null))
            {
                return false;
            }

            return objA.Equals(objB);
        }

        public static bool operator !=(GmasIECProgrammingSettings objA, GmasIECProgrammingSettings objB)
        {
            return !(objA == objB);
        }
        #endregion
        #region Protected Methods

        /// <summary>
        /// If no BooleanGdiParameter is found under group and key, including when an entry of
        /// another type exists there, a new one with defVal is passed to SetParameter. In that case
        /// defVal is returned.
        /// </summary>
        protected bool GetBooleanValue(string group, string key, bool defVal, GdiParameters parameters)
        {
            BooleanGdiParameter param = parameters.GetParameter(group, key) as BooleanGdiParameter;
            if (param != null)
            {
                return param.BooleanValue;
            }
            parameters.SetParameter(new BooleanGdiParameter(group, key, defVal));
            return defVal;
        }

        /// <summary>
        /// An existing entry whose value does not parse returns defVal without being overwritten.
        /// Only a missing entry gets the default stored, formatted with the invariant culture.
        /// </summary>
        protected static int GetIntValue(string group, string key, int defVal, GdiParameters parameters)
        {
            GdiParameter param = parameters.GetParameter(group, key);
            if (param != null)
            {
                int val;
                if (!int.TryParse(param.Value, out val))
                {
                    return defVal;
                }
                return val;
            }
            parameters.SetParameter(new GdiParameter(group, key, defVal.ToString(CultureInfo.InvariantCulture)));
            return defVal;
        }

        /// <summary>
        /// Follows the same flow as GetIntValue for unsigned values. Negative text such as "-1"
        /// fails to parse and yields defVal.
        /// </summary>
        protected static uint GetUIntValue(string group, string key, uint defVal, GdiParameters parameters)
        {
            GdiParameter param = parameters.GetParameter(group, key);
            if (param != null)
            {
                uint val;
                if (!uint.TryParse(param.Value, out val))
                {
                    return defVal;
                }
                return val;
            }
            parameters.SetParameter(new GdiParameter(group, key, defVal.ToString(CultureInfo.InvariantCulture)));
            return defVal;
        }

        /// <summary>
        /// Looks only in GdiParams. A missing entry becomes a new TooltipGdiParameter with value
        /// "0", added through SetParameter before it is returned.
        /// </summary>
        protected TooltipGdiParameter GetTooltipValue(string group, string key)
        {
            TooltipGdiParameter param = GdiParams.GetParameter(group, key) as TooltipGdiParameter;

            if (param != null)
            {
                return param;
            }

            param = new TooltipGdiParameter(group, key, "0");
            GdiParams.SetParameter(param);
            
            return param;
        }

        /// <summary>
        /// The default depends on the key, compared case-insensitively: FontGraphical gets
        /// "Arial,10" and any other key gets "Courier New,10".
        /// </summary>
        protected FontGdiParameter GetFontValue(string group, string key)
        {
            FontGdiParameter param = GdiParams.GetParameter(group, key) as FontGdiParameter;

            if (param != null)
            {
                return param;
            }

            param = new FontGdiParameter(group, key, string.Compare(key, "FontGraphical", StringComparison.InvariantCultureIgnoreCase) == 0 ? "Arial,10" : "Courier New,10");
            GdiParams.SetParameter(param);

            return param;
        }
        
        #endregion
    }
}
