/*
 * Holds one column's name, description and three flags (visible, checked, enabled) for a column
 * list. Each flag setter raises PropertyChanged so bound views refresh. Changing IsCheckColumn
 * also raises ChooseColumnChanged with the column name and its new state, but only when the value
 * actually differs.
 */
namespace SyreLio.View.Tools.ParameterExplorer.ColumnsList
{
    using System;
    using System.ComponentModel;

  
    public class ColumnItem: INotifyPropertyChanged
	{

        /// <summary>
        /// Columns start out visible.
        /// </summary>
        private bool _visible = true;

	    public ColumnItem(string columnName, string columnDescription)
	    {
	        ColumnName = columnName;
	        ColumnDescription = columnDescription;
	    }

	    public ColumnItem(string columnName, string columnDescription, bool isCheckColumn)
	        : this(columnName, columnDescription)
	    {
	        // Goes through the setter, but no handler can be attached during construction, so
	        // passing true raises no ChooseColumnChanged to any listener.
	        IsCheckColumn = isCheckColumn;
        }


	    public string ColumnName { get; set; }
	    public string ColumnDescription { get; set; }

	    public bool Visible
	    {
	        get { return _visible; }
	        set
	        {
	            _visible = value;
                // Raised on every assignment, even when the value is unchanged, unlike
                // IsCheckColumn.
                OnPropertyChanged("Visible");

            }
	    }

        private bool _isCheckColumn;
        public bool IsCheckColumn
        {
            get { return _isCheckColumn; }
            set
            {
                if (_isCheckColumn != value)
                {
                    _isCheckColumn = value;
                    // ChooseColumnChanged fires before PropertyChanged, and both see the new value
                    // already stored.
                    OnCheckedChanged();
                    OnPropertyChanged("IsCheckColumn");
                }
            }
        }

        private bool _isColumnsEnabled;
        public bool IsColumnsEnabled
        {
            get { return _isColumnsEnabled; }
            set
            {
                _isColumnsEnabled = value;
                OnPropertyChanged("IsColumnsEnabled");
            }
        }


	    public event EventHandler<ColumnEventArgs> ChooseColumnChanged;
	    private void OnCheckedChanged()
	    {
	        // The sender passed is null, so handlers must identify the column from the name in
	        // ColumnEventArgs.
	        if (ChooseColumnChanged != null)
	            ChooseColumnChanged(null, new ColumnEventArgs(ColumnName, IsCheckColumn));
	    }



	    public event PropertyChangedEventHandler PropertyChanged;
		public void OnPropertyChanged(string name)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}

	}
}
