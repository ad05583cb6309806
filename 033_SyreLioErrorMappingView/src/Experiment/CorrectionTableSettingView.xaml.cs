/*
 * A WPF user control that exposes Title and AlternationIndex as dependency properties, so XAML
 * bindings and styles can set them, with the plain properties below reading and writing through
 * GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Controls;

namespace SyreLio.ErrorMapping.View.Experiment
{
    /// <summary>
    ///     Interaction logic for CorrectionTableSettingView.xaml
    /// </summary>
    public partial class CorrectionTableSettingView : UserControl
    {
        /// <summary>
        /// Title is registered as object, so it accepts any value, and it is null until something
        /// sets it.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof (object), typeof (CorrectionTableSettingView), new UIPropertyMetadata(null));

        public static readonly DependencyProperty AlternationIndexProperty =
            DependencyProperty.Register("AlternationIndex", typeof (string), typeof (CorrectionTableSettingView), new UIPropertyMetadata(null));

        public CorrectionTableSettingView()
        {
            InitializeComponent();
        }

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string AlternationIndex
        {
            // The cast is safe because the property is registered as string, and it yields null
            // when nothing is set.
            get { return (string) GetValue(AlternationIndexProperty); }
            set { SetValue(AlternationIndexProperty, value); }
        }
    }
}
