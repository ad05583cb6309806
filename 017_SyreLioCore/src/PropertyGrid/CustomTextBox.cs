/*
 * An ExponentTextBox edits one element of an array property. Setting Index rebinds Value to the
 * indexer "[Index]" on the DataContext. Each later Value change reports the element's previous
 * value to PropItem, when that is an IArrayPropItem, through OnArrayValueChanged.
 */
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.UI.WPF;
using System.Windows;

namespace SyreLio.Core.PropertyGrid
{
    internal class CustomTextBox : ExponentTextBox
    {
        /// <summary>
        /// With a default of -1, no binding exists until Index is set. Setting it to -1 again
        /// raises no callback, because the callback only runs when the value actually changes.
        /// </summary>
        public static readonly DependencyProperty IndexProperty = DependencyProperty.Register("Index",
            typeof(int),
            typeof(CustomTextBox),
            new UIPropertyMetadata(-1, IndexChanged));


        static CustomTextBox()
        {
            // Overriding Value's metadata for this type only makes TextPropertyChanged run on
            // every Value change of a CustomTextBox. The base box's own behaviour is left
            // unchanged.
            ValueProperty.OverrideMetadata(typeof(CustomTextBox),
                              new FrameworkPropertyMetadata(null, TextPropertyChanged));
        }

        public int Index
        {
            get { return (int)GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }
        }

        private static void IndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CustomTextBox current = d as CustomTextBox;
            // For Index 2 the path is "[2]". A new Index replaces the earlier binding.
            current.SetBinding(ExponentTextBox.ValueProperty, "[" + e.NewValue + "]");
        }

        public static readonly DependencyProperty PropItemProperty = DependencyProperty.Register("PropItem", typeof(IPropItem), typeof(CustomTextBox), new PropertyMetadata(null));

        public IPropItem PropItem
        {
            get { return (IPropItem)GetValue(PropItemProperty); }
            set { SetValue(PropItemProperty, value); }
        }

        private static void TextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // When the old value is null, empty, or not a string, nothing is reported. This covers
            // the first value a new binding delivers.
            if (string.IsNullOrEmpty(e.OldValue as string))
            {
                return;
            }

            CustomTextBox current = d as CustomTextBox;

            if (current != null && current.PropItem != null)
            {
                IArrayPropItem arrPropItem = current.PropItem as IArrayPropItem;
                if (arrPropItem != null)
                {
                    // The previous value is sent, not the new one, together with the element's
                    // position.
                    arrPropItem.OnArrayValueChanged(current.Index, e.OldValue);
                }
            }
        }
    }
}
