/*
 * Pairs a display name with an NC_BULKREAD_PARAM descriptor that holds a low parameter, an
 * optional high parameter and a value type. The read-only properties forward to that descriptor
 * and fall back to null or false when it is missing. The implicit conversion lets an instance be
 * passed wherever the descriptor is expected. Equality and hashing look only at the name, compared
 * case-insensitively under the invariant culture.
 */
using System;
using DraleLix.GMAS.MMCLibDotNET;


namespace SyreLio.Target.Model
{
    public class BulkReadParam
    {
        /// <summary>
        /// Builds the descriptor from its three parts; passing a null high marks a single-size
        /// parameter.
        /// </summary>
        public BulkReadParam(string name, NC_PARAM_NAMES_ENUM? low, NC_PARAM_NAMES_ENUM? high, Type paramType)
            : this(name, new NC_BULKREAD_PARAM() { ParamLow = low, ParamHigh = high, ParamType = paramType })
        {
        }

        public BulkReadParam(string name, NC_BULKREAD_PARAM param)
        {
            Name = name;
            Param = param;
        }

        /// <summary>
        /// A null wrapper converts to null instead of throwing.
        /// </summary>
        public static implicit operator NC_BULKREAD_PARAM(BulkReadParam param)
        {
            return param == null ? null : param.Param;
        }


        public string Name { get; protected set; }
        public NC_BULKREAD_PARAM Param { get; protected set; }


        public NC_PARAM_NAMES_ENUM? ParamLow { get { return Param == null ? null : Param.ParamLow; }}
        public NC_PARAM_NAMES_ENUM? ParamHigh { get { return Param == null ? null : Param.ParamHigh; } }
        public Type ParamType { get { return Param == null ? null : Param.ParamType; } }

        /// <summary>
        /// When a high parameter is present the value spans two parameters, so ParamSize is 2;
        /// otherwise it is 1.
        /// </summary>
        public bool IsDoubleParamSize { get { return Param == null ? false : ParamHigh.HasValue; }}
        public int ParamSize { get { return IsDoubleParamSize ? 2 : 1; } }


        #region Equals, EQuals operator

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            //Compare run-time types.
            if (GetType() != obj.GetType())
            {
                return false;
            }

            // Params named "Speed" and "SPEED" are equal even if their descriptors differ, and two
            // null names also compare equal.
            var target = (BulkReadParam)obj;
            return (String.Compare(Name, target.Name, StringComparison.InvariantCultureIgnoreCase) == 0);
        }

        public override int GetHashCode()
        {
            // Uses the same case-insensitive comparer as Equals so equal names hash alike; null or
            // empty names hash to 0.
            if (!String.IsNullOrEmpty(Name))
            {
                return StringComparer.InvariantCultureIgnoreCase.GetHashCode(Name);
            }
            return 0;
        }

        ///<summary>
        /// Equality Operator.
        ///</summary>
        ///<param name="objA">BulkReadParam to compare</param>
        ///<param name="objB">BulkReadParam to compare</param>
        ///<returns>True if both are equal, False otherwise</returns>
        public static bool operator ==(BulkReadParam objA, BulkReadParam objB)
        {
            // The static object.Equals checks references and nulls without calling back into this
            // operator, which prevents endless recursion.
            if (Equals(objA, null) && Equals(objB, null))
            {
                return true;
            }

            if (Equals(objA, null) || Equals(objB, null))
            {
                return false;
            }

            return objA.Equals(objB);
        }

        ///<summary>
        /// Inequality Operator.
        ///</summary>
        ///<param name="objA">BulkReadParam to compare</param>
        ///<param name="objB">BulkReadParam to compare</param>
        ///<returns>False if both are equal, True otherwise</returns>
        public static bool operator !=(BulkReadParam objA, BulkReadParam objB)
        {
            return !(objA == objB);
        }

        #endregion
    }
}
