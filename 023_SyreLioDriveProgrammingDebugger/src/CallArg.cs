/*
 * Holds one argument for a debug command as a value plus its declared type. The typed getters
 * check the declared type before casting.
 */
using System;

namespace SyreLio.DriveProgramming.Debugger
{
    public class CallArg : ICallArg
    {
        #region ICallArg Members
        Type _type;
        public Type TypeofArg
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }
        object _argVal;
        public object ArgValue
        {
            get
            {
                return this._argVal;
            }
            set
            {
                this._argVal = value;
            }
        }

        /// <summary>
        /// Throws FormatException unless TypeofArg is exactly string; TypeofArg and ArgValue are
        /// set separately, so a value that does not match its declared type fails the cast instead.
        /// </summary>
        public string StringValue
        {
            get
            {
                if (!_type.Equals(typeof(string)))
                {
                    throw new FormatException();
                }
                else
                    return (string)_argVal;
            }
        }
        /// <summary>
        /// Only accepts an argument declared as Int32; for example, a string argument "5" throws
        /// FormatException here rather than being converted.
        /// </summary>
        public int IntValue
        {
            get
            {
                if (!_type.Equals(typeof(System.Int32)))
                {
                    throw new FormatException();
                }
                else
                    return (int)_argVal;
            }
        }
        #endregion
    }
}
