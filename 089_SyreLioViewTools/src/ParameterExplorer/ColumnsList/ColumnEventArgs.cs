namespace SyreLio.View.Tools.ParameterExplorer.ColumnsList
{
    using System;

    /// <summary>
    /// Tells which column of the parameter browser was ticked or unticked.
    /// </summary>
    public class ColumnEventArgs : EventArgs
    {
        public ColumnEventArgs(string columnName, bool? isCheckColumn)
        {
            ColumnName = columnName;
            IsCheckColumn = isCheckColumn;
        }

        public string ColumnName { get; private set; }

        public bool? IsCheckColumn { get; private set; }
    }
}
