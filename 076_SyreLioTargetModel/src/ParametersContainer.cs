/*
 * Holds drive parameter values in a dictionary keyed by an uppercased two-character name and an
 * index, with -1 for parameters that have no index. ParseFullParamName splits text such as
 * "AB[3]". The full-name, string and numeric update paths all end in UpdateParam, which stores the
 * value and raises ParameterUpdatedEvent only when the value is new or different. String values
 * are converted with the type from the device personality chosen by DeviceType and
 * DeviceFirmwareVersion, then through extra parameter models, or by a numeric guess. When
 * ContainsAllDefaults is on, a lookup miss is filled from the personality or the extra models and
 * cached. UpdateBlocked is a counter that turns single-parameter updates and removals into no-ops
 * until it is balanced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraleLix.Common.EASComponents.Personality;

namespace SyreLio.Target.Model
{
    //****************
    //  PARAM CHANGED EVENT
    //****************
    public class ParameterChangedEventArgs
    {
        public string FullName;
        public string Name;
        public int Index;
        public object NewValue;
        public object OldValue = null;

        /// <summary>
        /// Uppercases the name before parsing. If the parser rejects the name, Name is left empty
        /// and Index is 0, or -2 when the index digits can't be converted; FullName still holds the
        /// uppercased input.
        /// </summary>
        public ParameterChangedEventArgs(string fullName, object newVal = null)
        {
            FullName = fullName.ToUpper();
            ParametersContainer.ParseFullParamName(FullName, out Name, out Index);
            NewValue = newVal;
        }

        /// <summary>
        /// Builds FullName from its parts. Index -1 gives the bare name, and any other value,
        /// including 0, gives "NAME[index]". The name is used as given, not uppercased.
        /// </summary>
        public ParameterChangedEventArgs(string name, int index, object newVal = null)
        {
            Name = name;
            Index = index;

            // Compose the fullName from the index and name
            if (index != -1)
            {
                FullName = string.Format("{0}[{1}]", Name, Index);
            }
            else
            {
                FullName = Name;
            }

            NewValue = newVal;
        }
    }

    /// <summary>
    /// Keys match on ordinal, case-sensitive name equality plus the index. Lookups work because the
    /// container's methods uppercase names before building a key.
    /// </summary>
    public class KeyValuePairComparer : IEqualityComparer<KeyValuePair<string, int>>
    {
        public bool Equals(KeyValuePair<string, int> x, KeyValuePair<string, int> y)
        {
            if (x.Key.Equals(y.Key))
            {
                return (x.Value.Equals(y.Value));
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The hash is taken from the name and index joined as text, so ("AB", 12) and ("AB1", 2)
        /// both hash "AB12". They still compare unequal in Equals, so they only share a bucket.
        /// </summary>
        public int GetHashCode(KeyValuePair<string, int> obj)
        {
            return ((obj.Key + obj.Value).GetHashCode());
        }
    }
}

namespace SyreLio.Target.Model {
    using SyreLio.Core.Model;
    using SyreLio.Settings.Model;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using DraleLix.Common.EASComponents.Personality;
    using DraleLix.Drive.EASComponents.Personality;
    using SyreLio.Core.Base.Strings;
    using System.Xml.Serialization;
    using Monitor = System.Threading.Monitor;
    using System.Text.RegularExpressions;

    public partial class ParametersContainer
    {
        /// <summary>
        /// The setter raises AllLoadedEvent on every assignment, including assigning the same value
        /// again.
        /// </summary>
        public bool AllLoaded
        {
            get { return allLoaded; }
            set { allLoaded = value; OnAllLaodedChanged(); }
        }

        bool allLoaded;

        void OnAllLaodedChanged()
        {
            if (AllLoadedEvent != null)
            {
                AllLoadedEvent(this, EventArgs.Empty);
            }
        }

        public event EventHandler AllLoadedEvent;
        public event ParameterUpdated ParameterUpdatedEvent;
        public event ParameterUpdated ParameterRemovedEvent;
        public event EventHandler ClearEvent;
        public event EventHandler DeviceTypeChanged;

        /// <summary>
        /// Culture used when parsing incoming strings, in GuessNumericVal and the personality
        /// conversion. Outgoing command text is always formatted with the invariant culture.
        /// </summary>
        public CultureInfo CultureInfo
        {
            get { return cultureInfo; }
            set { cultureInfo = value; }
        }

        System.Globalization.CultureInfo cultureInfo = System.Globalization.CultureInfo.InvariantCulture;

        /// <summary>
        /// Pre-sized for 10000 entries and uses KeyValuePairComparer, so keys match on name text
        /// and index.
        /// </summary>
        Dictionary<KeyValuePair<string, int>, object> _params = new Dictionary<KeyValuePair<string, int>, object>(10000, new KeyValuePairComparer());
        string _deviceVersion = "Default";
        DraleLix.Common.EASComponents.Personality.DeviceType _deviceType = DraleLix.Common.EASComponents.Personality.DeviceType.DRIVE;

        public ParametersContainer(CultureInfo _cultureInfo)
        {
            cultureInfo = _cultureInfo;
        }

        /// <summary>
        /// Defaults to the invariant culture; passing true lets GetValue fill misses from defaults.
        /// </summary>
        public ParametersContainer(bool containsAllDefaults = false)
        {
            cultureInfo = System.Globalization.CultureInfo.InvariantCulture;
            _containsAllDefaults = containsAllDefaults;
        }

        /// <summary>
        /// Replacing the dictionary swaps the whole store without raising any event. Names in the
        /// new dictionary must already be uppercase for lookups to find them.
        /// </summary>
        [XmlIgnore]
        public Dictionary<KeyValuePair<string, int>, object> Params
        {
            set { _params = value; }
            get { return _params; }
        }

        bool _containsAllDefaults;
        [XmlIgnore]
        public bool ContainsAllDefaults
        {
            set { _containsAllDefaults = value; }
            get { return _containsAllDefaults; }
        }

        //'forced unblock' allows to work with params container while UpdateBlocked is true
        bool _forcedUnblock;
        /// <summary>
        /// This only affects the UpdateBlocked getter. The blocking count keeps changing while it
        /// is set, so clearing it brings back whatever blocking is still pending.
        /// </summary>
        public bool ForcedUnblock {
            get { return _forcedUnblock; }
            set { _forcedUnblock = value; }
        }

        /// <summary>
        /// Nesting count: each UpdateBlocked = true must be matched by one UpdateBlocked = false.
        /// For example, true, true, false leaves the count at 1, so updates stay blocked.
        /// </summary>
        int _blockingNum = 0;
        [XmlIgnore]
        public bool UpdateBlocked
        {
            get { return !_forcedUnblock && _blockingNum > 0; }
            // There is no lower bound. An unmatched false drives the count negative, and extra
            // true assignments are then needed before blocking takes effect.
            set {
                if (value)
                    _blockingNum++;
                else
                    _blockingNum--;
            }
        }

        [XmlIgnore]
        public virtual string DeviceFirmwareVersion
        {
            set { _deviceVersion = value; }
            get { return _deviceVersion; }
        }

        /// <summary>
        /// Together with DeviceFirmwareVersion, selects the personality used for types and
        /// defaults. The setter raises DeviceTypeChanged even when the value is unchanged, and
        /// already cached values are kept.
        /// </summary>
        [XmlIgnore]
        public DraleLix.Common.EASComponents.Personality.DeviceType DeviceType {
            get { return _deviceType; }
            set {
                _deviceType = value;
                OnDeviceTypeChanged();
            }
        }

        protected void OnDeviceTypeChanged() {
            if (DeviceTypeChanged != null) {
                DeviceTypeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The pattern accepts exactly two characters, neither of them '[', followed either by the
        /// end of the text or by a bracketed decimal index; text after the closing bracket is not
        /// checked. "AB" gives "AB" and -1, and "AB[12]" gives "AB" and 12. "ABC" fails with an
        /// empty name and index 0.
        /// </summary>
        public static bool ParseFullParamName(string fullParamName, out string paramName, out int indx)
        {
            //regular expression for full param name
            var regex = new Regex(@"^([^\[][^\[])($|\[(\d+)\])");

            var match = regex.Match(fullParamName);

            if (match.Success)
            {
                paramName = match.Groups[1].Value;

                if (match.Groups[3].Value.Length > 0)
                {
                    try
                    {
                        // An index too large for int, such as "AB[99999999999]", throws here and
                        // is reported as a failure with index -2.
                        indx = Convert.ToInt32(match.Groups[3].Value);
                        return true;
                    }
                    catch
                    {
                        paramName = string.Empty;
                        indx = -2;
                        return false;
                    }
                }
                else
                {
                    indx = -1; //there is no index
                    return true;
                }
            }
            else
            {
                paramName = string.Empty;
                indx = 0;
                return false;
            }
        }

        /// <summary>
        /// Goes through GetValue, so with ContainsAllDefaults on, a check can find a default and
        /// add it to Params as a side effect.
        /// </summary>
        public bool Contains(string paramName, int indx)
        {
            object val = new Unknown();
            return GetValue(paramName, indx, ref val);
        }

        public bool Contains(string fullParamName)
        {
            object val = new Unknown();
            return GetValueByFullName(fullParamName, ref val);
        }

        /// <summary>
        /// A null or empty list gives false, and the search stops at the first name found.
        /// </summary>
        public bool ContainsAtLeastOne(List<string> fullParamNames) {
            if (fullParamNames == null)
                return false;
            foreach (string fullParamName in fullParamNames) {
                bool param_existing = Contains(fullParamName);
                if (param_existing) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Looks in Params first. On a miss, and only when ContainsAllDefaults is set, it tries the
        /// personality's array parameter at indx, then the extra numeric parameters, and caches any
        /// hit so later calls find it directly. On a plain miss val comes back null, because
        /// TryGetValue assigns the out value.
        /// </summary>
        public bool GetValue(string paramName, int indx, ref object val)
        {
            paramName = paramName.ToUpper();
            KeyValuePair<string, int> pair = new KeyValuePair<string, int>(paramName, indx);

            if (Params.TryGetValue(pair, out val))
            {
                return true;
            }
            else {
                if (_containsAllDefaults)
                {
                    var personality = PersonalitiesRepository.Instance.GetPersonality(DeviceType, DeviceFirmwareVersion);
                    // check in regular parameters
                    if (personality != null && personality.ParametersDictionary.ContainsKey(paramName))
                    {
                        // Only DriveStructureArray parameters supply a default here; any other
                        // kind falls through to the extra parameter model.
                        var drvArrayParam = (personality.ParametersDictionary[paramName] as DriveStructureArray);
                        if (drvArrayParam != null)
                        {
                            var dVal = drvArrayParam.GetNumericValue(indx);
                            if (dVal != null)
                            {
                                val = dVal;
                                Params.Add(pair, val);
                                return true;
                            }
                        }

                    }
                    if (EASApplicationContext.Instance != null)
                    {
                        // check in extra numeric parameters
                        ExtraPersonalityParamsModel extraParamsModel = EASApplicationContext.Instance.ExtraParamsModel;
                        // The extra model is queried by command text, for example "AB[3]", or "AB"
                        // for index -1.
                        string getCmd = GetterCommand(paramName, indx);
                        val = extraParamsModel.GetParamAsObject(getCmd);
                        if (val != null)
                        {
                            Params.Add(pair, val);
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// If the name fails to parse, returns false and leaves val as the caller passed it.
        /// </summary>
        public bool GetValueByFullName(string fullParamName, ref object val)
        {
            fullParamName = fullParamName.ToUpper();
            string paramName;
            int indx;
            if (!ParseFullParamName(fullParamName, out paramName, out indx))
                return false; //it isn't param
            return GetValue(paramName, indx, ref val);
        }

        /// <summary>
        /// Wraps the value in a GenericParamValue of its exact runtime type, for long, int, short,
        /// ushort, uint, float and double. A missing value or any other type, such as ulong or
        /// string, gives null.
        /// </summary>
        public IGenericParamValue GetGenericParamValue(string paramName, int indx)
        {
            paramName = paramName.ToUpper();
            object val = null;

            if (GetValue(paramName, indx, ref val))
            {
                var type = val.GetType();
                if(type == typeof(long))
                {
                    var lVal = (long)val;
                    var res = new GenericParamValue<long>()
                    {
                        Value = lVal
                    };
                    return res;
                }
                if (type == typeof(int))
                {
                    var iVal = (int)val;
                    var res = new GenericParamValue<int>()
                    {
                        Value = iVal
                    };
                    return res;
                }
                if (type == typeof(short))
                {
                    var sVal = (short)val;
                    var res = new GenericParamValue<short>()
                    {
                        Value = sVal
                    };
                    return res;
                }
                if (type == typeof(ushort))
                {
                    var usVal = (ushort)val;
                    var res = new GenericParamValue<ushort>()
                    {
                        Value = usVal
                    };
                    return res;
                }
                if (type == typeof(uint))
                {
                    var uiVal = (uint)val;
                    var res = new GenericParamValue<uint>()
                    {
                        Value = uiVal
                    };
                    return res;
                }
                if(type == typeof(float))
                {
                    var fVal = (float)val;
                    var res = new GenericParamValue<float>()
                    {
                        Value = fVal
                    };
                    return res;
                }
                if (type == typeof(double))
                {
                    var dVal = (double)val;
                    var res = new GenericParamValue<double>()
                    {
                        Value = dVal
                    };
                    return res;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null when the name fails to parse, the same as for a missing parameter.
        /// </summary>
        public IGenericParamValue GetGenericParamValueByFullName(string fullParamName)
        {
            fullParamName = fullParamName.ToUpper();
            string paramName;
            int indx;
            if (!ParseFullParamName(fullParamName, out paramName, out indx))
                return null; //it isn't param
            return GetGenericParamValue(paramName, indx);
        }

        /// <summary>
        /// Ignored without notice while UpdateBlocked. The event fires only when the key is new or
        /// the stored value is not Equal to the new one. Boxed values also compare their types, so
        /// replacing int 5 with long 5 counts as a change. OldValue is null for a new key.
        /// </summary>
        public virtual void UpdateParam(string paramName, int indx, object val)
        {
            if (UpdateBlocked)
                return;

            paramName = paramName.ToUpper();
            KeyValuePair<string, int> pair = new KeyValuePair<string, int>(paramName, indx);
            object prevVal;
            bool isExist = Params.TryGetValue(pair, out prevVal);

            if (!isExist || !prevVal.Equals(val))
            {
                object oldVal = prevVal;
                Params[pair] = val;
                if (ParameterUpdatedEvent != null)
                {
                    ParameterChangedEventArgs ea = new ParameterChangedEventArgs(paramName, indx, val) { OldValue = oldVal };
                    ParameterUpdatedEvent(this, ea);
                }
            }
        }

        /// <summary>
        /// An empty string removes the parameter and returns false. Otherwise the text is converted
        /// by the first source that succeeds: the personality's declared type, then, when an
        /// application context exists, the extra numeric model and then the GOLD textual model.
        /// Returns true whenever conversion succeeds, even if the value equals the current one and
        /// no event fires.
        /// </summary>
        public virtual bool UpdateParamWithString(string paramName, int indx, string strVal)
        {
            bool status = false;

            if (UpdateBlocked)
                return false;

            paramName = paramName.ToUpper();

            if (strVal == string.Empty)
            {
                Remove(paramName, indx);
                return status;
            }

            KeyValuePair<string, int> pair = new KeyValuePair<string, int>(paramName, indx);
            var personality = PersonalitiesRepository.Instance.GetPersonality(DeviceType, DeviceFirmwareVersion);
            Type paramType = typeof (Unknown);
            object val = null;
            bool isSuccess = false;
            if (personality != null && personality.ParametersDictionary != null && personality.ParametersDictionary.ContainsKey(paramName))
            {
                var param = (personality.ParametersDictionary[paramName] as DriveParameterBase);
                paramType = param.ParamType;
                // StringToObject parses with cultureInfo. A parameter whose type is Unknown skips
                // parsing and falls through to the other sources.
                isSuccess = paramType != typeof(Unknown) && StringHelper.StringToObject(strVal, paramType, out val, cultureInfo);
            }
            if (!isSuccess && EASApplicationContext.Instance != null)
            {
                // check in extra persona params
                ExtraPersonalityParamsModel extraParamsModel = EASApplicationContext.Instance.ExtraParamsModel;
                string getCmd = GetterCommand(paramName, indx);
                val = extraParamsModel.GetParamAsObject(getCmd, strVal);
                if (val != null)
                {
                    isSuccess = true;
                }
                else
                {
                    // check in GOLD textual params
                    ExtraGoldTextualParamsModel extraGoldTextualParamsModel = EASApplicationContext.Instance.ExtraGoldTextualParamsModel;
                    getCmd = GetterCommand(paramName, indx);
                    val = extraGoldTextualParamsModel.GetParamAsObject(getCmd, strVal);
                    if (val != null)
                    {
                        isSuccess = true;
                    }
                }
            }
            else if (!isSuccess)
            {
                // Only reached without an application context, so the stored type comes from
                // GuessNumericVal's parse order rather than a declared type.
                GuessNumericVal(strVal, out val);
                isSuccess = (val != null);
            }

            if (isSuccess)
            {
                UpdateParam(paramName, indx, val);
                status = true;
            }

            return status;
        }

       /// <summary>
       /// An empty string removes the parameter and returns false, the same as the name-and-index
       /// form.
       /// </summary>
       public virtual bool UpdateParamByFullNameWithString(string fullParamName, string strVal)
       {
           if (UpdateBlocked)
               return false;

           fullParamName = fullParamName.ToUpper();

           if (strVal == string.Empty)
           {
               RemoveByFullName(fullParamName);
               return false;
           }
           string paramName;
           int indx;
           if (!ParseFullParamName(fullParamName, out paramName, out indx))
               return false; //it isn't param

           return UpdateParamWithString(paramName, indx, strVal);
       }

       public virtual void UpdateParamByFullName(string fullParamName, object val)
       {
           if (UpdateBlocked)
               return;

           fullParamName = fullParamName.ToUpper();
           string paramName;
           int indx;
           if (!ParseFullParamName(fullParamName, out paramName, out indx))
               return; //it isn't param

           UpdateParam(paramName, indx, val);
       }

       /// <summary>
       /// Accepts "NAME=VALUE", or a bare "NAME" answered by resp. "AB[2]=5" stores 5 in AB index
       /// 2, and "AB[2]" with resp "5" does the same. A command with more than one '=' is ignored,
       /// and so is a bare query whose response is empty or contains '?'.
       /// </summary>
       public void UpdateParamByCommand(string cmd, string resp)
        {
            // Uppercasing the whole command also uppercases a value taken from it, while a value
            // taken from resp keeps its case.
            cmd = cmd.ToUpper();
            string[] arr = cmd.Split('=');
 
            if (arr.Length < 1 || arr.Length > 2 )
            {
                return;
            }

            string PrmValue;
            if (arr.Length == 2)
            {
                PrmValue = arr[1];
            }
            else
            {
                if (resp != string.Empty && !resp.Contains('?'))
                {
                    PrmValue = resp;
                }
                else
                {
                    return;
                }
            }
            
            string FullPrmName = arr[0];
            UpdateParamByFullNameWithString(FullPrmName, PrmValue);
        }

       /// <summary>
       /// Returns Unknown when the name fails to parse.
       /// </summary>
       public Type GetParamType(string fullParamName)
       {
           fullParamName = fullParamName.ToUpper();
           string paramName;
           int indx;
           if (!ParseFullParamName(fullParamName, out paramName, out indx))
               return typeof (Unknown); //it isn't param

           return GetParamType(paramName, indx);
       }

       /// <summary>
       /// Checks the personality by name alone, then asks the extra model using the full name. Only
       /// an index above 0 is written in brackets, so index 0 and -1 both query the bare name.
       /// </summary>
       public Type GetParamType(string paramName, int indx)
       {
           paramName = paramName.ToUpper();

           string fullName;
           if (indx > 0)
           {
               fullName = string.Format("{0}[{1}]", paramName, indx);
           }
           else
           {
               fullName = paramName;
           }

           var personality = PersonalitiesRepository.Instance.GetPersonality(DeviceType, DeviceFirmwareVersion);
           if (personality != null && personality.ParametersDictionary.ContainsKey(paramName))
           {
               var drvParam = (personality.ParametersDictionary[paramName] as DriveParameterBase);
               return drvParam.ParamType;
           }
           if (EASApplicationContext.Instance != null)
           {
               // get from extra numeric parameters
               ExtraPersonalityParamsModel extraParamsModel = EASApplicationContext.Instance.ExtraParamsModel;
               object val = extraParamsModel.GetParamAsObject(fullName);
               if (val != null)
               {
                   return val.GetType();
               }
           }

           return typeof (Unknown);
       }

       /// <summary>
       /// A missing parameter and a failed conversion both return the type's default, for example 0
       /// for typeof(int), so a stored zero looks the same as an absent value.
       /// </summary>
       public object GetValueAsNumber(string fullName, Type numType)
       {
           object val = null;
           if (GetValueByFullName(fullName, ref val))
           {
               try
               {
                   return Convert.ChangeType(val, numType);
               }
               catch
               {
                   return Activator.CreateInstance(numType);
               }

           }
           else
           {
               return Activator.CreateInstance(numType);
           }
       }

       /// <summary>
       /// Coerces the value to the parameter's declared type when it is known. For example, double
       /// 3.7 for an int parameter becomes 4 through Convert.ChangeType's rounding. If conversion
       /// throws, the original value is stored unchanged.
       /// </summary>
       public void UpdateParamWithNumber(string paramName, int indx, object val)
       {
           Type prType = GetParamType(paramName, indx);
           object usedVal = null;
           if (prType != typeof (Unknown))
           {
               try
               {
                   usedVal = Convert.ChangeType(val, prType);
               }
               catch
               {
                   usedVal = val;
               }
           }
           else
           {
               usedVal = val;
           }
           UpdateParam(paramName, indx, usedVal);
       }

       public void UpdateParamWithNumber(string fullParamName, object val)
       {
           fullParamName = fullParamName.ToUpper();
           string paramName;
           int indx;
           if (!ParseFullParamName(fullParamName, out paramName, out indx))
               return; //it isn't param
           UpdateParamWithNumber(paramName, indx, val);
       }

        /// <summary>
        /// Does nothing when the name fails to parse.
        /// </summary>
        public void RemoveByFullName(string fullParamName, bool isSilent = false)
        {
            fullParamName = fullParamName.ToUpper();
            string paramName;
            int indx;
            if (!ParseFullParamName(fullParamName, out paramName, out indx))
                return; //it isn't param

            Remove(paramName, indx, isSilent);
        }

        /// <summary>
        /// Does nothing while blocked or when the key is absent. ParameterUpdatedEvent fires with a
        /// null NewValue unless isSilent is set, and ParameterRemovedEvent fires whether or not
        /// isSilent is set. Both carry the removed value as OldValue.
        /// </summary>
        public void Remove(string paramName, int indx, bool isSilent = false)
        {
            if (UpdateBlocked)
                return;

            paramName = paramName.ToUpper();
            KeyValuePair<string, int> pair = new KeyValuePair<string, int>(paramName, indx);
            if (_params.ContainsKey(pair))
            {
                var oldVal = _params[pair];
                _params.Remove(pair);
                if (ParameterUpdatedEvent != null && !isSilent)
                {
                    ParameterChangedEventArgs ea = new ParameterChangedEventArgs(paramName, indx, null) { OldValue = oldVal };
                    ParameterUpdatedEvent(this, ea);
                }
                if (ParameterRemovedEvent != null)
                {
                    ParameterChangedEventArgs ea = new ParameterChangedEventArgs(paramName, indx, null) { OldValue = oldVal };
                    ParameterRemovedEvent(this, ea);
                }
            }
        }

        /// <summary>
        /// Returns an empty string when the name fails to parse.
        /// </summary>
        public string SetterCommand(string fullParamName)
        {
            fullParamName = fullParamName.ToUpper();
            string paramName;
            int indx;
            if (!ParseFullParamName(fullParamName, out paramName, out indx))
                return string.Empty; //it isn't param

            return SetterCommand(paramName, indx);
        }

        /// <summary>
        /// Built only from values already in Params, with no default lookup, and formatted with the
        /// invariant culture. Index 3 gives "AB[3]=1.5" and index -1 gives "AB=1.5". A missing key
        /// or an index below -1 gives an empty string.
        /// </summary>
        public string SetterCommand(string paramName, int indx)
        {
            paramName = paramName.ToUpper();
            KeyValuePair<string, int> pair = new KeyValuePair<string, int>(paramName, indx);
            string cmd = string.Empty;
            if (Params.ContainsKey(pair))
            {
                object val = Params[pair];
                string strVal = Obj2StringInvCulture(val);
                if (indx >= 0)
                {
                    cmd = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}[{1}]={2}", paramName,
                        indx, strVal);
                }
                else if (indx == -1)
                {
                    cmd = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}={1}", paramName, strVal);
                }
            }
            return cmd;
        }

        /// <summary>
        /// Index 0 and above is bracketed, and any negative index gives the bare name. No value
        /// part is added.
        /// </summary>
        static public string GetterCommand(string paramName, int indx)
        {
            paramName = paramName.ToUpper();
            string cmd;
            if (indx >= 0)
            {
                cmd = string.Format("{0}[{1}]", paramName, indx);
            }
            else
            {
                cmd = paramName;
            }
            return cmd;
        }

        /// <summary>
        /// Turns a value into command text with the invariant culture. Enums go through their
        /// integer value, and any type not listed becomes "0".
        /// </summary>
        static public string Obj2StringInvCulture(object val)
        {
             Type valType = val.GetType();
             
             if (valType.IsEnum)
             {
                 return Obj2StringInvCulture((int) val);
             }

            if (valType == typeof (long))
            {
                return ((long) val).ToString(CultureInfo.InvariantCulture);
            }
            else if (valType == typeof (int))
            {
                return ((int) val).ToString(CultureInfo.InvariantCulture);
            }
            else if (valType == typeof(short))
            {
                return ((short)val).ToString(CultureInfo.InvariantCulture);
            }
            else if (valType == typeof(ushort))
            {
                return ((ushort)val).ToString(CultureInfo.InvariantCulture);
            }
            else if (valType == typeof(uint))
            {
                return ((uint)val).ToString(CultureInfo.InvariantCulture);
            }
            else if (valType == typeof(ulong))
            {
                return ((ulong)val).ToString(CultureInfo.InvariantCulture);
            }
            else if (valType == typeof (float))
            {
                var fVal = (float) val;
                const string fmtBase = "####################";
                const int numAfterZeroes = 3;
                const int numMaxDigits = 5;

                // maxDegree works out to 0.01, and supFmt is "#####", allowing up to five decimal
                // places.
                double maxDegree = Double.Parse(string.Format("1e-{0}", numAfterZeroes - 1));

                string supFmt = fmtBase.Substring(0, numMaxDigits);

                // Non-zero magnitudes below 0.01 use exponent form, so 0.00123 gives "1.23E-3".
                // Everything else is fixed-point with trailing zeros dropped, so 3.14159265 gives
                // "3.14159" and 12 gives "12".
                if ((fVal != 0) &&
                    (Math.Abs(fVal) < maxDegree))
                {
                    return fVal.ToString(string.Format("0.{0}E+0", supFmt), CultureInfo.InvariantCulture);
                }
                else
                {
                    return fVal.ToString(string.Format("0.{0}", supFmt), CultureInfo.InvariantCulture);
                }
            }
            else if (valType == typeof (double))
            {
                var dVal = (double) val;
                const string fmtBase = "####################";
                const int numAfterZeroes = 3;
                const int numMaxDigits = 5;

                // Same threshold and formats as the float branch.
                double maxDegree = Double.Parse(string.Format("1e-{0}", numAfterZeroes - 1));

                string supFmt = fmtBase.Substring(0, numMaxDigits);

                string res = string.Empty;

                if ((dVal != 0) &&
                    (Math.Abs(dVal) < maxDegree))
                {
                    res = dVal.ToString(string.Format("0.{0}E+0", supFmt), CultureInfo.InvariantCulture);
                }
                else
                {
                    res = dVal.ToString(string.Format("0.{0}", supFmt), CultureInfo.InvariantCulture);
                }

                return res;
            }
            else
            {
                return "0";
            }
        }

        /// <summary>
        /// Tries int, uint, short, float, then double with cultureInfo, and keeps the first
        /// success. With the invariant culture, "1,000" gives int 1000, "3000000000" overflows int
        /// and gives uint, and "1.5" gives float. Val stays null if nothing parses.
        /// </summary>
        public void GuessNumericVal(string strVal, out object Val)
        {
            Val = null;
            int intVal;
            bool OK = int.TryParse(strVal, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands, cultureInfo, out intVal);
            if (OK)
            {
                Val = intVal;
                return;
            }
            uint uintVal;
            OK = uint.TryParse(strVal, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands, cultureInfo, out uintVal);
            if (OK)
            {
                Val = uintVal;
                return;
            }
            short shortVal;
            OK = short.TryParse(strVal, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands, cultureInfo, out shortVal);
            if (OK)
            {
                Val = shortVal;
                return;
            }
            float floatVal;
            OK = float.TryParse(strVal, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent, cultureInfo, out floatVal);
            if (OK)
            {
                Val = floatVal;
                return;
            }
            double doubleVal;
            OK = double.TryParse(strVal, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent, cultureInfo, out doubleVal);
            if (OK)
            {
                Val = doubleVal;
            }
        }

        /// <summary>
        /// Empties the store without raising ClearEvent and turns on default filling, so values are
        /// then read on demand from the personality.
        /// </summary>
        public void InitByPersonality()
        {
            Params.Clear();
            _containsAllDefaults = true;
        }

        /// <summary>
        /// Counts only entries actually held, including defaults already cached by GetValue.
        /// </summary>
        public int Size
        {
            get { return _params.Count; }
        }

        /// <summary>
        /// Gives the other container its own dictionary with the same entries, so later adds or
        /// removes on either side don't affect the other. No events fire on either container.
        /// </summary>
        public void TransferParams(ParametersContainer other)
        {
            other.Params = new Dictionary<KeyValuePair<string, int>, object>(Params);
        }

        /// <summary>
        /// Unlike InitByPersonality, this raises ClearEvent, and it leaves ContainsAllDefaults
        /// unchanged.
        /// </summary>
        public void Clear() {
            Params.Clear();
            OnClear();
        }

        private void OnClear() {
            if (ClearEvent != null) {
                ClearEvent(this, EventArgs.Empty);
            }
        }
    }
}
