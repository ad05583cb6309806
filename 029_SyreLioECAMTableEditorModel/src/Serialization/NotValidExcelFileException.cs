/*
 * Exception type that only passes its message on to Exception.
 */
using System;


namespace SyreLio.ECAMTableEditor.Model.Serialization
{
    class NotValidExcelFileException : Exception
    {
        public NotValidExcelFileException(string message) : base(message)
        { }
    }
}
