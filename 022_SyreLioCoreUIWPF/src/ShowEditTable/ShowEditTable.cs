/*
 * Provides a templated control that shows two editor rows, a from-row and a to-row, for a set of
 * user-defined columns. Callers pick items from ItemsSource through SelectedFromRow and
 * SelectedToRow. The control turns each pick into an edit copy through the CreateClonedRowForEdit
 * delegate and exposes it as FromRow or ToRow, and it shares one copy when both picks are the same
 * item. Column objects describe each column's header, value binding and limits. Once the template
 * supplies a Grid named grid, SetColumns adds a header, an additional header and two
 * ExponentTextBox editors per column. ApplyCommand and CancelCommand raise Apply and Cancel with
 * the current FromRow and ToRow.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media.Effects;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using GalaSoft.MvvmLight.Command;

namespace SyreLio.Core.UI.WPF.ShowEditTable
{
  /// <summary>
  /// Describes one column of a ShowEditTable; it is a DependencyObject so its flags can be bound
  /// and so it can carry the attached ShowEditTable property.
  /// </summary>
  public class Column : DependencyObject
  {
    public Column()
    {
      // The path (0).(1) reads this column's attached ShowEditTable value and then that table's
      // ToRowEnabled. Once SetColumns attaches the table, the column's ToRowEnabled follows the
      // table's; before that the binding has no source and the property keeps its default of true.
      var binding = new Binding
      {
        Path = new PropertyPath("(0).(1)", ShowEditTable.ShowEditTableProperty, ShowEditTable.ToRowEnabledProperty),
        Source = this
      };
      BindingOperations.SetBinding(this, ToRowEnabledProperty, binding);
    }

    public static readonly DependencyProperty IsEditableProperty =
        DependencyProperty.Register("IsEditable", typeof(bool), typeof(Column), new UIPropertyMetadata(false));

    public static readonly DependencyProperty AdditionalHeaderTemplateProperty =
        DependencyProperty.Register("AdditionalHeaderTemplate", typeof(ControlTemplate), typeof(Column),
        new UIPropertyMetadata(null));

    public static readonly DependencyProperty ToRowEnabledProperty =
        DependencyProperty.Register("ToRowEnabled", typeof(bool), typeof(Column), new UIPropertyMetadata(true));

    public string Header { get; set; }

    /// <summary>
    /// The value binding applied to both editors of this column in SetColumns.
    /// </summary>
    public BindingBase Binding { get; set; }

    /// <summary>
    /// Optional; when null, SetColumns leaves the editors' MinValue unbound, and MaxValueBinding
    /// works the same way for MaxValue.
    /// </summary>
    public BindingBase MinValueBinding { get; set; }

    public BindingBase MaxValueBinding { get; set; }

    public bool IsEditable
    {
      get { return (bool)GetValue(IsEditableProperty); }
      set { SetValue(IsEditableProperty, value); }
    }

    public ControlTemplate AdditionalHeaderTemplate
    {
      get { return (ControlTemplate)GetValue(AdditionalHeaderTemplateProperty); }
      set { SetValue(AdditionalHeaderTemplateProperty, value); }
    }

    public bool ToRowEnabled
    {
      get { return (bool)GetValue(ToRowEnabledProperty); }
      set { SetValue(ToRowEnabledProperty, value); }
    }
  }

  /// <summary>
  /// An attached property that copies its string into ItemsControl.DisplayMemberPath whenever it
  /// changes, so the path can be set anywhere an attached property can be set, such as in a style.
  /// </summary>
  public class DisplayMemberPathBinding
  {
    public static readonly DependencyProperty DispalyMemberPathProperty =
    DependencyProperty.RegisterAttached(
      "DispalyMemberPath",
      typeof(string),
      typeof(ItemsControl),
      new FrameworkPropertyMetadata(null, DisplayMemberPathChanged));

    public static void SetDispalyMemberPath(UIElement element, string value)
    {
      element.SetValue(DispalyMemberPathProperty, value);
    }

    public static string GetDispalyMemberPath(UIElement element)
    {
      return (string)element.GetValue(DispalyMemberPathProperty);
    }

    private static void DisplayMemberPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ItemsControl itemsControl = d as ItemsControl;
      // The value is cast with as, so a non-string value clears DisplayMemberPath.
      itemsControl.DisplayMemberPath = e.NewValue as string;
    } 
  }
}

namespace SyreLio.Core.UI.WPF.ShowEditTable
{
    [Localizability(LocalizationCategory.None, Readability = Readability.Unreadable)]
    public class ShowEditTable : Control
    {

        /// <summary>
        /// Bound to the Visibility of every AdditionalHeader in SetColumns, so this one setting
        /// shows or hides all additional headers.
        /// </summary>
        public static readonly DependencyProperty AditionalHeaderVisibilityProperty = DependencyProperty.Register("AditionalHeaderVisibility", typeof(Visibility), typeof(ShowEditTable), new UIPropertyMetadata(Visibility.Visible));
        public Visibility AditionalHeaderVisibility
        {
            get { return (Visibility)GetValue(AditionalHeaderVisibilityProperty); }
            set { SetValue(AditionalHeaderVisibilityProperty, value); }
        }

        public static readonly DependencyProperty ExtraPanelProperty = DependencyProperty.Register("ExtraPanel", typeof(FrameworkElement), typeof(ShowEditTable), new UIPropertyMetadata(null));
        public FrameworkElement ExtraPanel
        {
            get { return (FrameworkElement)GetValue(ExtraPanelProperty); }
            set { SetValue(ExtraPanelProperty, value); }
        }

        public static readonly DependencyProperty ItemIDMemberPathProperty = DependencyProperty.Register("ItemIDMemberPath", typeof(string), typeof(ShowEditTable), new UIPropertyMetadata(null));
        public string ItemIDMemberPath
        {
            get { return (string)GetValue(ItemIDMemberPathProperty); }
            set { SetValue(ItemIDMemberPathProperty, value); }
        }

        /// <summary>
        /// The Grid from the control template, looked up in OnApplyTemplate; it stays null until a
        /// template is applied, and SetColumns works on it.
        /// </summary>
        private Grid grid;

        /// <summary>
        /// Attached to each Column in SetColumns so that the column's constructor binding can reach
        /// this table.
        /// </summary>
        public static readonly DependencyProperty ShowEditTableProperty = DependencyProperty.RegisterAttached("ShowEditTable", typeof(ShowEditTable), typeof(ShowEditTable), new UIPropertyMetadata(null));
        /// <summary>
        /// Attached to each editor in SetColumns and points at the Column that editor belongs to.
        /// </summary>
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(Column), typeof(ShowEditTable), new UIPropertyMetadata(null));
        /// <summary>
        /// Owned by the control and never replaced; any change to it rebuilds the grid through
        /// Columns_CollectionChanged.
        /// </summary>
        private ObservableCollection<Column> columns = new ObservableCollection<Column>();

        static ShowEditTable()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ShowEditTable), new FrameworkPropertyMetadata(typeof(ShowEditTable)));
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="ShowEditTable"/> class.
		/// </summary>
        public ShowEditTable()
        {
            // Both commands live in dependency properties with private setters, so the template
            // can bind to them while only this constructor assigns them.
            this.ApplyCommand = new RelayCommand(this.OnApply);
            this.CancelCommand = new RelayCommand(this.OnCancel);

            columns.CollectionChanged += this.Columns_CollectionChanged;
            this.Loaded += this.ShowEditTable_Loaded;
        }

        #region Apply & Cancel Events

        /// <summary>
        /// Applied to the first and second editor of each column when SetColumns runs. There is no
        /// change callback, so a style changed later reaches no existing editor until the columns
        /// are rebuilt.
        /// </summary>
        public static readonly DependencyProperty FirstRowStyleProperty = DependencyProperty.Register("FirstRowStyle", typeof(Style), typeof(ShowEditTable), new UIPropertyMetadata(null));
        public static readonly DependencyProperty ToRowStyleProperty = DependencyProperty.Register("ToRowStyle", typeof(Style), typeof(ShowEditTable), new UIPropertyMetadata(null));

        public static Column GetColumn(DependencyObject obj)
        {
            return (Column)obj.GetValue(ShowEditTable.ColumnProperty);
        }

        public static void SetColumn(DependencyObject obj, Column value)
        {
            obj.SetValue(ShowEditTable.ColumnProperty, value);
        }

        public static ShowEditTable GetShowEditTable(DependencyObject obj)
        {
            return (ShowEditTable)obj.GetValue(ShowEditTable.ShowEditTableProperty);
        }

        public static void SetShowEditTable(DependencyObject obj, ShowEditTable value)
        {
            obj.SetValue(ShowEditTable.ShowEditTableProperty, value);
        }

        public Style FirstRowStyle
        {
            get { return (Style)this.GetValue(FirstRowStyleProperty); }
            set { this.SetValue(FirstRowStyleProperty, value); }
        }

        public Style ToRowStyle
        {
            get { return (Style)this.GetValue(ToRowStyleProperty); }
            set { this.SetValue(ToRowStyleProperty, value); }
        }

        private void ShowEditTable_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public event EventHandler<CloseEventArgs> Apply;

        private void OnApply()
        {
            if (this.Apply != null)
            {
                // Hands subscribers the current FromRow and ToRow edit copies; nothing is raised
                // when there are no subscribers.
                this.Apply(this, new CloseEventArgs { FromRow = this.FromRow, ToRow = this.ToRow });
            }
        }

        public event EventHandler<CloseEventArgs> Cancel;

        private void OnCancel()
        {

            if (this.Cancel != null)
            {
                this.Cancel(this, new CloseEventArgs { FromRow = this.FromRow, ToRow = this.ToRow });
            }
        }
        #region columns

        private void Columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Before a template is applied there is no grid, and OnApplyTemplate lays out the
            // columns at that point.
            if (this.grid != null)
                SetColumns();
        }

        /// <summary>
        /// Asks designer serialization to write the collection's contents, since the property has
        /// no setter.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public ObservableCollection<Column> Columns
        {
            get { return this.columns; }
        }
        #endregion

        public IList ItemsSource
        {
            get { return (IList)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public object SelectedFromRow
        {
            get { return GetValue(SelectedFromRowProperty); }
            set { SetValue(SelectedFromRowProperty, value); }
        }

        public bool IsComboEditable
        {
            get { return (bool)GetValue(IsComboEditableProperty); }
            set { SetValue(IsComboEditableProperty, value); }
        }

        public object SelectedToRow
        {
            get { return GetValue(SelectedToRowProperty); }
            set { SetValue(SelectedToRowProperty, value); }
        }

        public object FromRow
        {
            get { return GetValue(FromRowProperty); }
            set { SetValue(FromRowProperty, value); }
        }

        public object ToRow
        {
            get { return GetValue(ToRowProperty); }
            set { SetValue(ToRowProperty, value); }
        }

        protected static readonly DependencyProperty ApplyCommandProperty = DependencyProperty.Register("ApplyCommand", typeof(RelayCommand), typeof(ShowEditTable), new UIPropertyMetadata(null));

        public RelayCommand ApplyCommand
        {
            get { return (RelayCommand)GetValue(ApplyCommandProperty); }
            private set { SetValue(ApplyCommandProperty, value); }
        }

        private static readonly DependencyProperty CancelCommandProperty = DependencyProperty.Register("CancelCommand", typeof(RelayCommand), typeof(ShowEditTable), new UIPropertyMetadata(null));
        public RelayCommand CancelCommand
        {
            get { return (RelayCommand)GetValue(CancelCommandProperty); }
            private set { SetValue(CancelCommandProperty, value); }
        }
        public static readonly DependencyProperty ToRowEnabledProperty = DependencyProperty.Register("ToRowEnabled", typeof(bool), typeof(ShowEditTable), new UIPropertyMetadata(true));
        /// <summary>
        /// Gets or sets a value indicating whether [to row enabled].
        /// </summary>
        /// <value><c>true</c> if [to row enabled]; otherwise, <c>false</c>.</value>
        public bool ToRowEnabled
        {
            get { return (bool)GetValue(ToRowEnabledProperty); }
            set { SetValue(ToRowEnabledProperty, value); }
        }

        /// <summary>
        /// Produces the edit copy for a selected item; when it is null, a selection that takes the
        /// cloning path sets FromRow or ToRow to null.
        /// </summary>
        public static readonly DependencyProperty CreateClonedRowForEditProperty = DependencyProperty.Register("CreateClonedRowForEdit", typeof(Func<object, object>), typeof(ShowEditTable),
            new UIPropertyMetadata(null, CreateClonedRowForEditChanged));
        public Func<object, object> CreateClonedRowForEdit
        {
            get { return (Func<object, object>)GetValue(CreateClonedRowForEditProperty); }
            set { SetValue(CreateClonedRowForEditProperty, value); }
        }
        /// <summary>
        /// Re-runs both selection handlers, from-row first, so existing picks get copies from the
        /// new delegate. When both picks are the same item and a ToRow already exists, FromRow
        /// takes that ToRow and ToRow then takes FromRow, so no new copy is made.
        /// </summary>
        private static void CreateClonedRowForEditChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ShowEditTable ste = d as ShowEditTable;
            if (ste.SelectedFromRow != null)
                ste.OnSelectedFromRowChanged();
            if (ste.SelectedToRow != null)
                ste.OnSelectedToRowChanged();
        }


        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IList), typeof(ShowEditTable), new UIPropertyMetadata(null, ItemsSourceChanged));

        /// <summary>
        /// Only a non-null list triggers a refresh; setting ItemsSource to null keeps the current
        /// FromRow and ToRow.
        /// </summary>
        private static void ItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                ShowEditTable ste = d as ShowEditTable;

                ste.OnSelectedFromRowChanged();
                ste.OnSelectedToRowChanged();
            }
        }

        public static readonly DependencyProperty SelectedFromRowProperty = DependencyProperty.Register("SelectedFromRow", typeof(object), typeof(ShowEditTable), new UIPropertyMetadata(null, SelectedFromRowChanged));

        /// <summary>
        /// A null selection is ignored, so clearing SelectedFromRow leaves FromRow unchanged.
        /// </summary>
        private static void SelectedFromRowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                ShowEditTable ste = d as ShowEditTable;
                ste.OnSelectedFromRowChanged();
            }
        }

        /// <summary>
        /// Both selections are typed object, so == compares references. If both pick the same item
        /// and ToRow exists, FromRow takes that same instance so both rows edit one copy; otherwise
        /// an item is cloned only if ItemsSource contains it. Example: picking item A as to-row
        /// gives copy A1 as ToRow, and then picking A as from-row sets FromRow to A1 without a
        /// second copy. An item not in ItemsSource leaves FromRow as it was.
        /// </summary>
        private void OnSelectedFromRowChanged()
        {
            if (this.SelectedFromRow == this.SelectedToRow && this.ToRow != null)
                this.FromRow = this.ToRow;
            else if (this.ItemsSource != null && this.ItemsSource.Contains(this.SelectedFromRow))
                this.FromRow = this.OnCreateClonedRowForEdit(this.SelectedFromRow);
        }



        public static readonly DependencyProperty IsComboEditableProperty = DependencyProperty.Register("IsComboEditable", typeof(bool), typeof(ShowEditTable), new UIPropertyMetadata(false));

        public static readonly DependencyProperty SelectedToRowProperty = DependencyProperty.Register("SelectedToRow", typeof(object), typeof(ShowEditTable), new UIPropertyMetadata(null, SelectedToRowChanged));

        public static readonly DependencyProperty FromRowProperty = DependencyProperty.Register("FromRow", typeof(object), typeof(ShowEditTable), new UIPropertyMetadata(null, SelectedFromChanged));

        private static void SelectedFromChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public static readonly DependencyProperty ToRowProperty = DependencyProperty.Register("ToRow", typeof(object), typeof(ShowEditTable), new UIPropertyMetadata(null));

        private static void SelectedToRowChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                ShowEditTable ste = d as ShowEditTable;
                ste.OnSelectedToRowChanged();
            }
        }

        /// <summary>
        /// The to-row counterpart of OnSelectedFromRowChanged: the same item on both sides reuses
        /// FromRow, and otherwise an item from ItemsSource is cloned.
        /// </summary>
        private void OnSelectedToRowChanged()
        {
            if (this.SelectedFromRow == this.SelectedToRow && this.FromRow != null)
                this.ToRow = this.FromRow;
            else if (this.ItemsSource != null && this.ItemsSource.Contains(this.SelectedToRow))
                this.ToRow = this.OnCreateClonedRowForEdit(this.SelectedToRow);
        }

        /// <summary>
        /// Returns null when no delegate is set.
        /// </summary>
        private object OnCreateClonedRowForEdit(object originalItem)
        {
            if (this.CreateClonedRowForEdit != null)
                return this.CreateClonedRowForEdit(originalItem);
            return null;
        }

        /// <summary>
        /// Sets the columns.
        /// </summary>
        private void SetColumns()
        {
            //clear all
            if (this.grid.ColumnDefinitions.Count > 3)
                grid.ColumnDefinitions.RemoveRange(3, grid.ColumnDefinitions.Count - 3);
            // The first three grid columns come from the template and are kept. Definitions beyond
            // them were removed above, and here any child placed in column 3 or later is removed,
            // walking backwards so that RemoveAt does not shift indices still to be visited.
            for (int k = grid.Children.Count - 1; k >= 0; k--)
                if (Grid.GetColumn(grid.Children[k]) >= 3)
                    grid.Children.RemoveAt(k);

            // Each Column appends a 5-pixel spacer and a star-sized content column, so column i
            // lands at grid index j = 2i + 4 after the three template columns. For example, i = 0
            // uses spacer 3 and content 4, and i = 1 uses spacer 5 and content 6. All content
            // columns have equal star weight.
            for (int i = 0; i < Columns.Count; i++)
            {
                int j = i * 2 + 4;
                // Attaching the table activates the ToRowEnabled binding set up in the Column
                // constructor.
                SetShowEditTable(this.Columns[i], this);
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Pixel) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                // The header text goes in grid row 1, and the AdditionalHeader goes in row 3 of
                // the same content column.
                TextBlock Column = new TextBlock { Text = this.Columns[i].Header };
                grid.Children.Add(Column);
                Grid.SetColumn(Column, j);
                Grid.SetRow(Column, 1);

                AdditionalHeader AddedCol = new AdditionalHeader();
                AddedCol.SetBinding(AdditionalHeader.VisibilityProperty, new Binding("AditionalHeaderVisibility") { Source = this });
                AddedCol.ParentColumn = this.columns[i];
                grid.Children.Add(AddedCol);
                Grid.SetRow(AddedCol, 3);
                Grid.SetColumn(AddedCol, j);
                // The first editor, styled with FirstRowStyle. Neither editor gets a Grid.Row
                // here, so each stays in row 0 unless its style sets one.
                ExponentTextBox column = new ExponentTextBox();
                // Both editors share Columns[i].Binding; unless that binding names its own source,
                // the object each editor shows depends on the DataContext it inherits or gets from
                // its style.
                column.SetBinding(ExponentTextBox.ValueProperty, this.Columns[i].Binding);
                if (this.Columns[i].MinValueBinding != null)
                    column.SetBinding(ExponentTextBox.MinValueProperty, this.Columns[i].MinValueBinding);
                if (this.Columns[i].MaxValueBinding != null)
                    column.SetBinding(ExponentTextBox.MaxValueProperty, this.Columns[i].MaxValueBinding);
                column.FixRangeErrorToRangeLimits = true;
                column.ValidateRange = true;
                grid.Children.Add(column);
                Grid.SetColumn(column, j);
                // The attached Column links the editor to its column definition, and it can be
                // read from the editor's style or triggers through ShowEditTable.Column.
                ShowEditTable.SetColumn(column, this.columns[i]);
                column.Style = this.FirstRowStyle;

                // The second editor for the same column, set up like the first but styled with
                // ToRowStyle.
                column = new ExponentTextBox();
                column.SetBinding(ExponentTextBox.ValueProperty, this.Columns[i].Binding);
                if (this.Columns[i].MinValueBinding != null)
                    column.SetBinding(ExponentTextBox.MinValueProperty, this.Columns[i].MinValueBinding);
                if (this.Columns[i].MaxValueBinding != null)
                    column.SetBinding(ExponentTextBox.MaxValueProperty, this.Columns[i].MaxValueBinding);
                column.FixRangeErrorToRangeLimits = true;
                column.ValidateRange = true;
                grid.Children.Add(column);
                ShowEditTable.SetColumn(column, this.columns[i]);
                Grid.SetColumn(column, j);
                column.Style = this.ToRowStyle;

            }
        }

        /// <summary>
        /// Runs each time a template is applied: it fetches the Grid named grid and lays out any
        /// Columns added before the template existed.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.grid = this.GetTemplateChild("grid") as Grid;
            if (this.Columns != null)
                SetColumns();
        }
    }
    #endregion
}
