/*
 * An exception that carries an ExceptionType, the ICommunication involved and a related exception,
 * all kept in settable properties.
 */
namespace SyreLio.Communication.Base
{
    using System;

    public class GallerexAPICommunicationException : Exception, IGallerexAPICommunicationException
    {
        private ExceptionType _et;
        private ICommunication _com;
        private Exception _ex;

        public GallerexAPICommunicationException()
            : base()
        {
        }

        /// <summary>
        /// The base is constructed without arguments, so Message keeps its default text and ex is
        /// held only in Except, not in InnerException.
        /// </summary>
        public GallerexAPICommunicationException(ExceptionType et, ICommunication com, Exception ex)
        {
            this.ExceptType = et;
            this.Communication = com;
            this.Except = ex;
        }

        public ExceptionType ExceptType
        {
            get { return _et; }
            set { _et = value; }
        }

        public ICommunication Communication
        {
            get { return _com; }
            set { _com = value; }
        }

        public Exception Except
        {
            get { return _ex; }
            set { _ex = value; }
        }
    }
}
