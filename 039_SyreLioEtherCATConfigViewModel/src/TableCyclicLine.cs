/*
 * Holds one row of the cyclic command table: a row number, count, command label, logical start
 * address and byte length. Each property raises PropertyChanged only when its value actually
 * changes, so a bound grid can update single cells.
 */
using System;
using System.ComponentModel;
using Common.Logging;

namespace SyreLio.EtherCATConfig.ViewModel
{
    public class TableCyclicLine : INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by all rows; used only to log exceptions thrown by PropertyChanged handlers.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof (TableCyclicLine));
        #region Variable
        private int rowIndex;
        private int cnt;
        private string cmdName;
        private int logAdrStart;
        private int lengthInByte;
        #endregion Variable
        #region Properties
        public int RowIndex
        {
            get { return rowIndex; }
            set
            {
                // Each setter compares first, so assigning the same value raises no event; CmdName
                // uses string value equality, so a new but equal string is also ignored.
                if (rowIndex != value)
                {
                    rowIndex = value;
                    OnPropertyChanged("RowIndex");
                }
            }
        }
        public int Cnt
        {
            get { return cnt; }
            set
            {
                if (cnt != value)
                {
                    cnt = value;
                    OnPropertyChanged("Cnt");
                }
            }
        }
        public string CmdName
        {
            get { return cmdName; }
            set
            {
                if (cmdName != value)
                {
                    cmdName = value;
                    OnPropertyChanged("CmdName");
                }
            }
        }
        /// <summary>
        /// Holds the command address already combined with its input or output offset, as filled in
        /// by the cyclic page.
        /// </summary>
        public int LogAdrStart
        {
            get { return logAdrStart; }
            set
            {
                if (logAdrStart != value)
                {
                    logAdrStart = value;
                    OnPropertyChanged("LogAdrStart");
                }
            }
        }
        public int LengthInByte
        {
            get { return lengthInByte; }
            set
            {
                if (lengthInByte != value)
                {
                    lengthInByte = value;
                    OnPropertyChanged("LengthInByte");
                }
            }
        }
        #endregion Properties
        #region Public events

        /// <summary>
        /// PropertyChanged implementing INotifyPropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Public events
        #region Help functions
        /// <summary>
        /// Fires the PropertyChanged event
        /// </summary>
        /// <param name="name">Property name</param>
        private void OnPropertyChanged(string name)
        {
            // A throwing handler is logged and not rethrown, so the new value stays set even when
            // notification fails, and handlers after the failing one are not called.
            try
            {
                if (null != PropertyChanged)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
                }
            }
            catch (Exception ex)
            {
                Log.Error(string.Format("Exception in OnPropertyChanged({0})", name), ex);
            }
        }
        #endregion Help functions
    }
}
