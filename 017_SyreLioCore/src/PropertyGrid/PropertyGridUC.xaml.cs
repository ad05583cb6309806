/*
 * Shows a list of IPropItem entries in the tree grid tg, and builds a new PropertyGridModel each
 * time the bound list is replaced. Items that have a PropItemChangedHandler run it when they join
 * the list and each time their value changes. When the handler reports that limitations changed,
 * the model's collection is refreshed. A PropertyGridVM can supply the list and ask for refreshes
 * through its CollectionChanged event. The _loadingProperties flag is set while the model is built
 * or refreshed, so expand events raised then are not copied back into the items. Keyboard commands
 * move focus into the value cell of rows, and public helpers read or set the combo box in a given
 * row.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.UI;
using SyreLio.Core.UI.WPF;
using SyreLio.Core.UI.WPF.TreeGrid.Tree;
using GalaSoft.MvvmLight.Command;


namespace SyreLio.Core.PropertyGrid
{
    /// <summary>
    /// Interaction logic for PropertyGridUC.xaml
    /// </summary>
    public partial class PropertyGridUC : UserControl
    {
        /// <summary>
        /// Each change runs SetModel, which moves the handler subscriptions from the old list to
        /// the new one and gives tg a new model.
        /// </summary>
        public static readonly DependencyProperty PropertiesListProperty = DependencyProperty.Register("PropertiesList", typeof(ObservableCollection<IPropItem>), typeof(PropertyGridUC), new UIPropertyMetadata(null, SetModel));
        
        public ObservableCollection<IPropItem> PropertiesList
        {
            get { return (ObservableCollection<IPropItem>)GetValue(PropertiesListProperty); }
            set { SetValue(PropertiesListProperty, value); }
        }

        public static readonly DependencyProperty SelectedPropertyProperty = DependencyProperty.Register("SelectedProperty", typeof(TreeNode), typeof(PropertyGridUC), new UIPropertyMetadata(null, SetSelectedProperty));

        public TreeNode SelectedProperty
        {
            get { return (TreeNode)GetValue(SelectedPropertyProperty); }
            set { SetValue(SelectedPropertyProperty, value); }
        }

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(PropertyGridUC), new UIPropertyMetadata(false));
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public static readonly DependencyProperty IsPlatinumDriveProperty = DependencyProperty.Register("IsPlatinumDrive", typeof(bool), typeof(PropertyGridUC), new PropertyMetadata(false));

        public bool IsPlatinumDrive
        {
            get { return (bool)GetValue(IsPlatinumDriveProperty); }
            set { SetValue(IsPlatinumDriveProperty, value); }
        }

        /// <summary>
        /// The callback only reaches an existing model; when no model exists yet, the value is
        /// passed to the PropertyGridModel constructor on the next SetModel.
        /// </summary>
        public static readonly DependencyProperty AllowArrayLengthToVisibleProperty = DependencyProperty.Register("AllowArrayLengthToVisible", typeof(bool), typeof(PropertyGridUC), new UIPropertyMetadata(false, SetAllowArrayLengthToVisible));

        public bool AllowArrayLengthToVisible
        {
            get { return (bool)GetValue(AllowArrayLengthToVisibleProperty); }
            set { SetValue(AllowArrayLengthToVisibleProperty, value); }
        }
        

        /// <summary>
        /// The default of one star lets the header column share the leftover width in proportion.
        /// It is bound two-way to HeaderColumn.Width in the constructor, so resizing the column by
        /// hand writes the new width back here.
        /// </summary>
        public static readonly DependencyProperty HeaderColumnWidthProperty = DependencyProperty.Register("HeaderColumnWidth", typeof(DataGridLength), typeof(PropertyGridUC), new UIPropertyMetadata(new DataGridLength(1, DataGridLengthUnitType.Star)));

        public DataGridLength HeaderColumnWidth
        {
            get { return (DataGridLength)GetValue(HeaderColumnWidthProperty); }
            set { SetValue(HeaderColumnWidthProperty, value); }
        }

        /// <summary>
        /// Bound two-way to BodyColumn.IsReadOnly in the constructor, so the value column's
        /// read-only state follows this property.
        /// </summary>
        public static readonly DependencyProperty IsCellTemplateReadOnlyProperty = DependencyProperty.Register("IsCellTemplateReadOnly", typeof(bool), typeof(PropertyGridUC), new UIPropertyMetadata(false));

        public bool IsCellTemplateReadOnly
        {
            get { return (bool)GetValue(IsCellTemplateReadOnlyProperty); }
            set { SetValue(IsCellTemplateReadOnlyProperty, value); }
        }


        /// <summary>
        /// Setting a view model copies its PropertiesList into PropertiesList, which in turn runs
        /// SetModel.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(PropertyGridVM), typeof(PropertyGridUC), new UIPropertyMetadata(null, SetViewModel));

        public PropertyGridVM ViewModel
        {
            get { return (PropertyGridVM)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        public static readonly DependencyProperty ShowDescriptionHeadersProperty = DependencyProperty.Register("ShowDescriptionHeaders", typeof(bool), typeof(PropertyGridUC), new UIPropertyMetadata(false));

        public bool ShowDescriptionHeaders
        {
            get { return (bool)GetValue(ShowDescriptionHeadersProperty); }
            set { SetValue(ShowDescriptionHeadersProperty, value); }
        }

        /// <summary>
        /// Gets the TreeNode whose expansion changed and passes it to SaveExpandState.
        /// </summary>
        public ICommand ExpandCommand { get; private set; }
        /// <summary>
        /// Handles F2 and Enter through KeyDownCommandExecute. Other keys are left unhandled.
        /// </summary>
        public RelayCommand<KeyEventArgs> KeyDownCommand { get; private set; }

        /// <summary>
        /// True while tg.Model is being built or refreshed. SaveExpandState does nothing during
        /// this time, so expansion set by the model is not written into the items' saved state.
        /// </summary>
        private bool _loadingProperties;

        public PropertyGridUC()
        {
            InitializeComponent();



            ExpandCommand = new RelayCommand<TreeNode>(SaveExpandState);
            KeyDownCommand = new RelayCommand<KeyEventArgs>(KeyDownCommandExecute);
            // Source = this binds to this control's own dependency property instead of the
            // DataContext.
            BindingOperations.SetBinding(HeaderColumn, DataGridColumn.WidthProperty, new Binding("HeaderColumnWidth") { Source = this, Mode = BindingMode.TwoWay });
            BindingOperations.SetBinding(BodyColumn, DataGridColumn.IsReadOnlyProperty, new Binding("IsCellTemplateReadOnly") { Source = this, Mode = BindingMode.TwoWay });

            tg.ItemContainerGenerator.ItemsChanged += ItemContainerGenerator_ItemsChanged;
        }

        private void ItemContainerGenerator_ItemsChanged(object sender, ItemsChangedEventArgs e)
        {
        }

        /// <summary>
        /// Removed items lose their value-change subscription. Each new item that has a handler
        /// runs it against the whole list and then gets subscribed. Items without a handler are
        /// never subscribed, which matches the filter in SetModel. limitationsChanged is
        /// overwritten by each handler that runs, so the last item with a handler decides whether
        /// RefreshUI is called.
        /// </summary>
        public void PropertyList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    (item as IPropItem).ValueChangedEvent -= this.PropertyGridUC_ValueChanged;
                }
            }

            if (e.NewItems != null)
            {
                bool limitationsChanged =false;

                foreach (var item in e.NewItems)
                {
                    if ((item as IPropItem).PropItemChangedHandler != null)
                    {
                        (item as IPropItem).PropItemChangedHandler.Execute(item as IPropItem, PropertiesList, out limitationsChanged);
                        (item as IPropItem).ValueChangedEvent += this.PropertyGridUC_ValueChanged;
                    }
                }

                // Refreshes only when the handler reported changed limitations, so plain additions
                // do not rebuild the grid.
                if (limitationsChanged)
                {
                    RefreshUI();
                }
            }
        }


        /// <summary>
        /// Runs whenever PropertiesList is replaced. It detaches from the old list, runs and
        /// subscribes each handler of the new list, and then swaps tg.Model. A null list clears the
        /// model.
        /// </summary>
        private static void SetModel(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PropertyGridUC pgr = d as PropertyGridUC;
            if (e.OldValue != null)
            {
                var propertiesList = e.OldValue as ObservableCollection<IPropItem>;

                // Uses the same handler filter as subscription, so the items detached here are the
                // ones with a handler.
                var listProps = propertiesList.Where(x => x.PropItemChangedHandler != null);
                foreach (var prop in listProps)
                {
                    prop.ValueChangedEvent -= pgr.PropertyGridUC_ValueChanged;
                }

                propertiesList.CollectionChanged -= pgr.PropertyList_CollectionChanged;
            }

            if (e.NewValue != null)
            {
                var propertiesList = e.NewValue as ObservableCollection<IPropItem>;

                // ToList fixes the set of items before any handler runs. Changes the handlers make
                // to items therefore cannot change which items are visited.
                var listProps = propertiesList.Where(x => x.PropItemChangedHandler != null).ToList();
                // The result is not used here, because the model is rebuilt below anyway.
                bool limitationsChanged;
                foreach (var prop in listProps)
                {
                    prop.FromSetModel = true; //block any propItemChangedHandler
                    prop.PropItemChangedHandler.Execute(prop, propertiesList, out limitationsChanged);
                    prop.FromSetModel = false;
                    // The subscription is added only after Execute, so value changes made by the
                    // handler in this first pass do not reach PropertyGridUC_ValueChanged.
                    prop.ValueChangedEvent += pgr.PropertyGridUC_ValueChanged;
                }

                propertiesList.CollectionChanged += pgr.PropertyList_CollectionChanged;

                // Releases the collection change handler of the model being replaced before the
                // new model is assigned.
                if (pgr.tg.Model != null)
                    (pgr.tg.Model as PropertyGridModel).GetCollection().RemoveCollectionChangedHandler();
                // Marks the build as loading, so expand events raised while the new model creates
                // its nodes are not saved into the items.
                pgr._loadingProperties = true;
                pgr.tg.Model = new PropertyGridModel(propertiesList, pgr.AllowArrayLengthToVisible);
                pgr._loadingProperties = false;
            }
            else
            {
                if (pgr.tg.Model != null)
                    (pgr.tg.Model as PropertyGridModel).GetCollection().RemoveCollectionChangedHandler();
                pgr.tg.Model = null;
            }
        }
       

        /// <summary>
        /// Moves the CollectionChanged subscription from the old view model to the new one and
        /// mirrors its PropertiesList. A null view model clears the grid.
        /// </summary>
        private static void SetViewModel(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var pgr = d as PropertyGridUC;

            var oldPropertiesList = e.OldValue as PropertyGridVM;
            if (oldPropertiesList != null)
            {   
                oldPropertiesList.CollectionChanged -= pgr.PropertyGridVM_CollectionChanged;
            }

            var newPropertiesList = e.NewValue as PropertyGridVM;
            if (newPropertiesList != null)
            {
                // Assigning here runs SetModel, which builds the tree for the view model's list.
                pgr.PropertiesList = newPropertiesList.PropertiesList;
                newPropertiesList.CollectionChanged += pgr.PropertyGridVM_CollectionChanged;
            }
            else
            {
                pgr.PropertiesList = null;
            }
        }

        /// <summary>
        /// Only refreshes the current model. It does not reassign PropertiesList from the view
        /// model.
        /// </summary>
        private void PropertyGridVM_CollectionChanged(object sender, EventArgs e)
        {
            RefreshUI();
        }

        /// <summary>
        /// Runs the changed item's handler against the full list. A sender that is not an IPropItem
        /// is ignored. The refresh is posted with BeginInvoke, so it runs after the current
        /// value-change call returns instead of in the middle of it.
        /// </summary>
        public void PropertyGridUC_ValueChanged(object sender, EventArgs e)
        {
            var property = sender as IPropItem;
            bool limitationsChanged;
            if (property != null)
            {
                property.PropItemChangedHandler.Execute(property, PropertiesList, out limitationsChanged);
                if (limitationsChanged)
                {
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        RefreshUI();
                    }));
                }
            }
        }

        /// <summary>
        /// Does nothing when there is no model. The loading flag stops expand events raised during
        /// the refresh from being saved back into the items.
        /// </summary>
        public void RefreshUI() 
        {
            if (tg.Model != null)
            {
                _loadingProperties = true;
                (tg.Model as PropertyGridModel).GetCollection().Refresh();
                _loadingProperties = false;
            }
        }

        private static void SetSelectedProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Attached property set from the cell template. When it is set on an ExponentTextBox or a
        /// TextBox, it creates a binding whose converter comes from the item.
        /// </summary>
        public static readonly DependencyProperty ValueBindingProperty = DependencyProperty.RegisterAttached("ValueBinding", typeof(IPropItem), typeof(PropertyGridUC), new UIPropertyMetadata(null, SetValueBinding));
        public static IPropItem GetValueBinding(DependencyObject obj)
        {
            return (IPropItem)obj.GetValue(ValueBindingProperty);
        }

        public static void SetValueBinding(DependencyObject obj, IPropItem value)
        {
            obj.SetValue(ValueBindingProperty, value);
        }

        /// <summary>
        /// The binding path Tag.Value is resolved against the element's DataContext, so the editor
        /// reads and writes the Value of the object in the node's Tag.
        /// </summary>
        private static void SetValueBinding(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            IPropItem value = e.NewValue as IPropItem;

            Binding bindValue = null;
            if (value != null)
            {
                // The validation flags report IDataErrorInfo errors, and exceptions from the
                // converter or setter, as validation errors on the editor.
                bindValue = new Binding("Tag.Value") 
                { 
                    Mode = BindingMode.TwoWay, 
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Converter = value.ValueConverter,
                    ConverterParameter = value.ValueConverterParameter,
                    NotifyOnValidationError = true,
                    ValidatesOnDataErrors = true,
                    ValidatesOnExceptions = true
                };
            }
            if (d is ExponentTextBox)
            {
                ExponentTextBox txt = d as ExponentTextBox;
                // For single or float types, the "R" round-trip format shows enough digits to
                // parse back to the same value. The type name is lowercased first, so "Single"
                // also matches.
                if (txt.Type.ToLower() == "single" || txt.Type.ToLower() == "float")
                {
                    bindValue.StringFormat = "{0:R}";
                }
                txt.SetBinding(ExponentTextBox.ValueProperty, bindValue);
            }
            else if (d is TextBox)
            {
                TextBox txt = d as TextBox;
                // A plain TextBox writes its value back only when it loses focus, so half-typed
                // text is not pushed on each keystroke. ExponentTextBox keeps the PropertyChanged
                // trigger.
                bindValue.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;
                txt.SetBinding(TextBox.TextProperty, bindValue);
            }
           
        }

        /// <summary>
        /// Copies the new value into the current model and refreshes it. Without a model there is
        /// nothing to update here.
        /// </summary>
        private static void SetAllowArrayLengthToVisible(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PropertyGridUC pgr = d as PropertyGridUC;
            if (pgr.tg.Model != null)
            {
                (pgr.tg.Model as PropertyGridModel).AllowArrayLengthToVisible = (bool)e.NewValue;
                pgr.RefreshUI();
            }
        }

        /// <summary>
        /// Group nodes, whose Tag is a CollectionViewGroup, copy their expansion to
        /// IsParentExpanded of every item whose Category equals the group name. For example,
        /// collapsing group "A" sets IsParentExpanded to false on each item with Category "A".
        /// Other nodes copy it to the IsExpanded of their own IPropItem. Nothing happens while
        /// loading, or for nodes without children.
        /// </summary>
        private void SaveExpandState(TreeNode parent)
        {
            if(!_loadingProperties && parent.HasChildren)
            {
                if (parent.Tag is CollectionViewGroup && PropertiesList != null)
                {
                    if (PropertiesList != null)
                    {
                        var items = PropertiesList.Where(x => x.Category != null && x.Category == ((CollectionViewGroup)parent.Tag).Name.ToString());
                        foreach (var item in items)
                        {
                            item.IsParentExpanded = parent.IsExpanded;
                        }
                    }
                }
                else
                {
                    var x = parent.Tag as IPropItem;
                    if (x != null)
                    {
                        x.IsExpanded = parent.IsExpanded;
                    }
                }
            }
        }

        /// <summary>
        /// Sets each node's expansion to the value PropertyGridModel.InitialExpanded gives for its
        /// Tag.
        /// </summary>
        private void RefreshTreeExpand()
        {
            var model = tg.Model as PropertyGridModel;
            foreach (var item in tg.Nodes)
            {
                item.IsExpanded = model.InitialExpanded(item.Tag);
            }
        }

        /// <summary>
        /// Selects the row that holds the keyboard focus and clears the previously selected row, so
        /// the selection follows focus into an editor.
        /// </summary>
        private void RowFocus(object sender, RoutedEventArgs e)
        {
            DependencyObject dep = Keyboard.FocusedElement as DependencyObject;

            if (dep != null)
            {
                DataGridRow row = dep.FindVisualParent<DataGridRow>();

                if (row != null)
                {
                    var selrow = tg.GetSelectedRow();
                    if (selrow != null)
                        selrow.IsSelected = false;
                    row.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// F2 focuses the editor in the selected row. Enter selects the next row and focuses its
        /// editor. Handled is set only when focus was placed, so otherwise the key keeps routing.
        /// </summary>
        private void KeyDownCommandExecute(KeyEventArgs e)
        {   
             
            switch (e.Key)
            {
                case Key.F2:
                    if (FocusControlInSelectedRow(false))
                    {
                        e.Handled = true;
                    }
                    break;
                case Key.Enter:
                    
                    DependencyObject dep = Keyboard.FocusedElement as DependencyObject;

                    if (dep != null)
                    {
                        DataGridRow row = dep.FindVisualParent<DataGridRow>();

                        if (row != null)
                        {
                            // Moves to the next row. If the focused row is row 3, row 4 is used
                            // when Items.Count is above 4; on the last row Enter does nothing
                            // here.
                            int index = row.GetIndex() + 1;
                            if (index < tg.Items.Count)
                            {
                                DataGridRow newRow = tg.GetRow(index);
                                if (newRow != null)
                                {
                                    DataGridRow oldRow = tg.GetSelectedRow();
                                    if (oldRow != null)
                                        oldRow.IsSelected = false;
                                    newRow.IsSelected = true;
                                    if (FocusControlInSelectedRow(true))
                                    {
                                        e.Handled = true;
                                    };
                                }
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Looks in the last cell of the selected row and takes the first Control in its visual
        /// tree. If that control can take focus, it is focused. Otherwise, when
        /// SelectNextIfNotFound is true, SelectNextRow moves on and calls back here with true. This
        /// walks forward until a row with a focusable editor is found or the rows run out. It
        /// returns false when no row is selected or the row has no cells presenter.
        /// </summary>
        private bool FocusControlInSelectedRow(bool SelectNextIfNotFound)
        {
            var row = tg.GetSelectedRow();
            if(row == null)
                return false;
            var presenter = row.GetVisualChild<DataGridCellsPresenter>();
            if (presenter != null)
            {
                // The last column is the value column, so index Items.Count - 1 picks the editor
                // cell.
                var cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(presenter.Items.Count - 1); 
                var controlsInCell = cell.GetChildOfType<Control>(); //were the template of the cell is located
                if (controlsInCell.Count > 0)
                {
                    var control = controlsInCell[0];
                    if (control != null)
                    {
                        if (control.Focusable)
                        {
                            Keyboard.Focus(control);
                            return true;
                        }
                        else if (SelectNextIfNotFound)
                        {                                        
                            return SelectNextRow();                                    
                        }
                    }
                }
                else if (SelectNextIfNotFound)
                {
                    return SelectNextRow();
                }

            }
            return false;
        }
        /// <summary>
        /// Moves the selection from the selected row to the next one and tries to focus its editor.
        /// Together with FocusControlInSelectedRow this forms the skip loop. It returns false at
        /// the last row or when the next row is not generated.
        /// </summary>
        private bool SelectNextRow()
        {
            var row = tg.GetSelectedRow();
            if (row != null)
            {
                int index = row.GetIndex() + 1;
                if (index < tg.Items.Count)
                {
                    DataGridRow newRow = tg.GetRow(index);
                    if (newRow != null)
                    {
                        row.IsSelected = false;
                        newRow.IsSelected = true;
                        if (FocusControlInSelectedRow(true))
                        {
                            return true;
                        };
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the SelectedIndex of the combo box in the given row. Errors from GetComboInRow
        /// are thrown to the caller.
        /// </summary>
        public int GetComboSelIndex(int rowIndex)
        {
            ComboBox theCombo = GetComboInRow(rowIndex);
            return theCombo.SelectedIndex;
        }
        /// <summary>
        /// Refuses a disabled combo, or one whose item is read-only, and an index out of range. For
        /// example, with 3 entries only 0 to 2 are accepted, and selIndex 3 throws.
        /// </summary>
        public void SetComboSelIndex(int rowIndex, int selIndex)
        {
            ComboBox theCombo = GetComboInRow(rowIndex);
            
            IPropItem propItem = null;
            TreeNode tn = theCombo.DataContext as TreeNode;
            if (tn != null)
            {
                propItem = tn.Tag as IPropItem;
            }
            if (!theCombo.IsEnabled || (propItem != null && propItem.IsReadOnly))
                throw new Exception("Combo is disabled");
            if (selIndex < 0 || theCombo.Items.Count <= selIndex)
                throw new Exception("Invalid selIndex");

            theCombo.SelectedIndex = selIndex;
        }
        /// <summary>
        /// Checks rowIndex against tg.Items.Count and then looks in the row's last cell for its
        /// first ComboBox. A row with no cells presenter is reported as not visible.
        /// </summary>
        private ComboBox GetComboInRow(int rowIndex)
        {
            if (rowIndex < 0 || tg.Items.Count <= rowIndex)
                throw new Exception("Invalid rowIndex");

            var row = tg.GetRow(rowIndex);
            var presenter = row.GetVisualChild<DataGridCellsPresenter>();
            if (presenter == null)
                throw new Exception("Row is not visible");

            var cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(presenter.Items.Count - 1);

            var comboInCell = cell.GetChildOfType<ComboBox>(); //were the template of the cell is located
            if(comboInCell.Count == 0)
                throw new Exception("No Combo in row");

            var combo = comboInCell[0];
            if(combo == null)
                throw new Exception("No Combo in row");

            return combo;  
        }

        /// <summary>
        /// A style with no change callback.
        /// </summary>
        public static readonly DependencyProperty CategoryTextStyleProperty = DependencyProperty.Register("CategoryTextStyle", typeof(Style), typeof(PropertyGridUC), new UIPropertyMetadata(null));

        public Style CategoryTextStyle
        {
            get { return (Style)GetValue(CategoryTextStyleProperty); }
            set { SetValue(CategoryTextStyleProperty, value); }
        }
    }
}
