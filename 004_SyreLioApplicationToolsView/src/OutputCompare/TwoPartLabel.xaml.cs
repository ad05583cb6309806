/*
 * A user control exposing two string dependency properties, Part1 and Part2, that callers can set
 * or bind to.
 */
using System.Windows;
using System.Windows.Controls;

namespace SyreLio.ApplicationTools.View.OutputCompare
{
    /// <summary>
    /// Interaction logic for TwoPartLabel.xaml
    /// </summary>
    public partial class TwoPartLabel : UserControl
    {
        /// <summary>
        /// Registered as dependency properties so they accept bindings and styles; the default is
        /// an empty string rather than null.
        /// </summary>
        public static readonly DependencyProperty Part1Property = DependencyProperty.Register("Part1", typeof(string), typeof(TwoPartLabel), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty Part2Property = DependencyProperty.Register("Part2", typeof(string), typeof(TwoPartLabel), new PropertyMetadata(string.Empty));

        public TwoPartLabel()
        {
            InitializeComponent();
        }

        public string Part1
        {
            get { return (string)GetValue(Part1Property); }
            set { SetValue(Part1Property, value); }
        }

        public string Part2
        {
            get { return (string)GetValue(Part2Property); }
            set { SetValue(Part2Property, value); }
        }
    }
}
