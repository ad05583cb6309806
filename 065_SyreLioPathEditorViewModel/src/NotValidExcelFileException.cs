/*
 * Defines an internal exception that carries only a caller-supplied message.
 */
using System;

namespace SyreLio.PathEditor.ViewModel
{
    internal class NotValidExcelFileException : Exception
    {
        public NotValidExcelFileException(string message) : base(message) { }
    }
}
