/*
 * Specialises the paste-enabled grid for a one-dimensional table. Each row header shows a
 * bracketed running index offset by FromIndex, and a second header shows that row's Dimension1
 * header value. SetHeaders does all the work by walking the visual tree, and it reruns when row
 * containers finish generating, when items change and when FromIndex changes. Header widths come
 * from measuring sample text in the grid's font. The corner button found in the tree can get its
 * own template, whose txtIndex and txtPos text blocks are sized to match the two header columns.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using SyreLio.ErrorMapping.Model.Editing;

namespace SyreLio.ErrorMapping.View
{
    public class DataGridCustom1D : DataGridCustom
    {
        /// <summary>
        /// Template applied to the corner button that SetHeaders finds; when it is null the button
        /// keeps its existing template.
        /// </summary>
        public static readonly DependencyProperty SelectAllButtonTemplateProperty =
            DependencyProperty.Register("SelectAllButtonTemplate", typeof(ControlTemplate), typeof(DataGridCustom1D), new UIPropertyMetadata(null));
        public ControlTemplate SelectAllButtonTemplate
        {
            get { return (ControlTemplate)GetValue(SelectAllButtonTemplateProperty); }
            set { SetValue(SelectAllButtonTemplateProperty, value); }
        }
        /// <summary>
        /// Number shown for the first row. The default of -1 is treated as 0 in the row labels.
        /// </summary>
        public static readonly DependencyProperty FromIndexProperty =
            DependencyProperty.Register("FromIndex", typeof(int), typeof(DataGridCustom1D), new UIPropertyMetadata(-1, OnDataHeaderChanged));
        public int FromIndex
        {
            get { return (int)GetValue(FromIndexProperty); }
            set { SetValue(FromIndexProperty, value); }
        }
        public DataGridCustom1D()
        {
            // Row headers exist only once containers are generated, so headers are reapplied on
            // that status change. The constructor call does nothing until ItemsSource is a
            // Dimension1.
            this.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
            SetHeaders();
        }
        void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            if (this.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
            {
                SetHeaders();
            }
        }

        private static void OnDataHeaderChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var dataGridCustom = target as DataGridCustom1D;
            dataGridCustom.SetHeaders();
        }
        private void SetHeaders()
        {
            var dim1 = this.ItemsSource as Dimension1;

            if (dim1 != null)
            {
                // Follows only the first child at each level until it reaches a Button or an
                // element with no children. A Button anywhere else in the tree is not found, and
                // btn is then null.
                DependencyObject rootElement = this;
                while (VisualTreeHelper.GetChildrenCount(rootElement)>0)
                {
                    if (rootElement is Button)
                        break;
                    if (VisualTreeHelper.GetChildrenCount(rootElement) > 0)
                    {
                        rootElement = VisualTreeHelper.GetChild(rootElement, 0);
                    }
                }
                Button btn = rootElement as Button;
                if (btn != null)
                {
                    var tmpTemplate = SelectAllButtonTemplate;
                    if (tmpTemplate != null)
                    {
                        btn.Template = tmpTemplate;
                        var txtPos = FindChild<TextBlock>(btn, "txtPos");
                        if (txtPos != null)
                        {
                            // The corner text blocks are sized with the same measurement as the
                            // header columns below them, so their widths match.
                            txtPos.Width = CalculateRowHeaderWidth(1, dim1);
                        }
                        var txtIndex = FindChild<TextBlock>(btn, "txtIndex");
                        if (txtIndex != null)
                        {
                            txtIndex.Width = CalculateRowHeaderWidth(0, dim1) - 2;
                        }
                    }
                }
                // Collects every row container present in the visual tree with a full depth-first
                // scan. Rows without a container there get no header in this pass.
                var dataGridRows = this.GetVisualChildCollection<DataGridRow>(this);
                foreach (var row in dataGridRows)
                {
                    var headers = this.GetVisualChildCollection<DataGridRowHeader>(row);
                    var scrollingGrids = this.GetVisualChildCollection<SelectiveScrollingGrid>(row);
                    if (headers != null && headers.Count > 0)
                    {
                        var fromIndex = 0;
                        if (FromIndex > -1)
                        {
                            fromIndex = FromIndex;
                        }
                        // Example: FromIndex 5 and row index 2 give the label "[7]"; with
                        // FromIndex -1 the same row reads "[2]".
                        fromIndex += row.GetIndex();
                        headers[0].Content = "[" + fromIndex + "]";
                        headers[0].Width = CalculateRowHeaderWidth(0, dim1);
                        // A header wider than its measured column triggers a new measure pass on
                        // the row's scrolling grid, so the column can widen.
                        if (headers[0].Width > scrollingGrids[0].ColumnDefinitions[0].ActualWidth)
                        {
                            scrollingGrids[0].InvalidateMeasure();
                        }                        
                    }
                    var i = row.GetIndex();
                    // The second header is set only for rows that have a matching entry in
                    // Headers.
                    if (i >= 0 && i < dim1.Headers.Count)
                    {
                        row.Header = dim1.Headers[row.GetIndex()];
                        if (headers.Count > 1)
                        {
                            headers[1].Width = CalculateRowHeaderWidth(1, dim1);
                            if (headers[1].Width > scrollingGrids[0].ColumnDefinitions[1].ActualWidth)
                            {
                                scrollingGrids[0].InvalidateMeasure();
                            }
                        }
                    }     
                }
            }
        }
        /// <summary>
        /// Estimates a header width in device-independent units by measuring a run of '8'
        /// characters in the grid's current font. Index 1 sizes for the longer of the first and
        /// last Headers entries as text, so a longer entry in between is not considered. Any other
        /// index sizes for brackets around the digit count of the largest row label. The result is
        /// rounded, plus one, and never below 50. Example: 100 items with FromIndex 10 give 109,
        /// which has three digits, so "  []888" is measured.
        /// </summary>
        private int CalculateRowHeaderWidth(int index, Dimension1 d1)
        {
            string result = "  ";
            int length = 0;
            if (index == 1 )
            {
                if (d1.Headers.Count > 0)
                {
                    if (d1.Headers[0].ToString().Length >= d1.Headers[d1.Headers.Count - 1].ToString().Length)
                    {
                        length = d1.Headers[0].ToString().Length;
                    }
                    else
                    {
                        length = d1.Headers[d1.Headers.Count - 1].ToString().Length;
                    }
                }
                
            }
            else
            {
                result += "[]";
                length = this.Items.Count - 1 + FromIndex;
                length = length.ToString().Length;
            }
            for (var i = 0; i < length; i++)
            {
                result += '8';
            }
            var formattedText = new FormattedText(result,
                        System.Globalization.CultureInfo.CurrentUICulture, System.Windows.FlowDirection.LeftToRight,
                            new Typeface(TextElement.GetFontFamily(this), TextElement.GetFontStyle(this),
                                            TextElement.GetFontWeight(this), TextElement.GetFontStretch(this)),
                            TextElement.GetFontSize(this), Brushes.Black);

            var width = (int)(Math.Round(formattedText.Width) + 1);
            if (width <= 50)
                return 50;
            return width;
        }
        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            // Adding or removing items changes both the labels and the digit count used for
            // widths, so headers are recomputed after the base handling.
            SetHeaders();
        }
        /// <summary>
        /// Returns all descendants of type T in depth-first order, including matches nested inside
        /// other matches.
        /// </summary>
        private List<T> GetVisualChildCollection<T>(object parent) where T : Visual
        {
            var visualCollection = new List<T>();

            GetVisualChildCollection(parent as DependencyObject, visualCollection);

            return visualCollection;
        }
        private void GetVisualChildCollection<T>(DependencyObject parent, List<T> visualCollection) where T : Visual
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                if (child is T)
                {
                    visualCollection.Add(child as T);
                }

                if (child != null)
                {
                    GetVisualChildCollection(child, visualCollection);
                }
            }
        }

        /// <summary>
        /// Depth-first search for the first T whose Name equals childName, or for the first T at
        /// all when childName is null or empty. Non-T children are searched recursively. A T that
        /// fails the name test is skipped without searching below it. Returns null when parent is
        /// null or nothing matches.
        /// </summary>
        private T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }

            T foundChild = null;
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                var childType = child as T;
                if (childType == null)
                {
                    foundChild = this.FindChild<T>(child, childName);
                    if (foundChild != null) break;
                    continue;
                }
                if (!string.IsNullOrEmpty(childName))
                {
                    var frameworkElement = child as FrameworkElement;
                    if (frameworkElement == null || frameworkElement.Name != childName)
                    {
                        continue;
                    }
                    foundChild = (T)child;
                    break;
                }
                foundChild = (T)child;
                break;
            }
            return foundChild;
        }
    }
}
