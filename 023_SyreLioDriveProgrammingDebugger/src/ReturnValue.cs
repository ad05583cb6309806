/*
 * Holds a command's answer as an object together with its type; the commands shown set TypeofArg
 * from the value's own GetType().
 */
using System;

namespace SyreLio.DriveProgramming.Debugger
{
    public class ReturnValue : IReturnValue
    {
        #region IReturnValue Members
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
        object _retVal;
        public object RetValue
        {
            get
            {
                return this._retVal;
            }
            set
            {
                this._retVal = value;
            }
        }

        #endregion
    }
}
