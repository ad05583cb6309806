using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Core.Utils;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.GMAS.MMCLibDotNET.Maestro.Handlers.QueryTarget;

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
        /// <summary>
        /// Neither constructor sets this; it stays null unless a caller assigns it.
        /// </summary>
        public object OldValue = null;

        /// <summary>
        /// The name is upper-cased before parsing, so Name and FullName from this constructor are
        /// always upper case.
        /// </summary>
        public ParameterChangedEventArgs(string fullName, object newVal = null)
        {
            FullName = fullName.ToUpper();
            ParametersContainer.ParseFullParamName(FullName, out Name, out Index);
            NewValue = newVal;
        }

        /// <summary>
        /// An index of -1 means the parameter is not an array; e.g. name "KP" with index 3 gives
        /// FullName "KP[3]", with index -1 just "KP". No upper-casing is done here.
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
    /// Two pairs are equal only when both the key and the integer match, compared with ordinal
    /// default string equality.
    /// </summary>
    public class KeyValuePairComparer : IEqualityComparer<KeyValuePair<string, int>>
    {
        public bool Equals(KeyValuePair<string, int> x, KeyValuePair<string, int> y)
        {
            // A null key in x throws here.
            if (x.Key.Equals(y.Key))
            {
                return (x.Value.Equals(y.Value));
            }
            else
            {
                return false;
            }
        }

        public int GetHashCode(KeyValuePair<string, int> obj)
        {
            // The hash concatenates key and number, so ("A1", 2) and ("A", 12) both hash "A12";
            // such collisions are allowed because Equals still compares the parts separately.
            return ((obj.Key + obj.Value).GetHashCode());
        }
    }
}
