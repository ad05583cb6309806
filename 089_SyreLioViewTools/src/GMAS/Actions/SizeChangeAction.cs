/*
 * Trigger action attached to a Grid that reports the grid's current size, padded by fixed amounts,
 * to a ToolModel. The ToolModel is set or bound through a dependency property.
 */
using System.Windows;
using System.Windows.Controls;
using SyreLio.Tools.Model;
using System.Windows.Interactivity;
using Common.Logging;

namespace SyreLio.View.Tools.GMAS.Actions
{
    public class SizeChangeAction : TriggerAction<Grid>
    {
        private static readonly ILog log = LogManager.GetLogger(typeof (SizeChangeAction));

        public ToolModel ToolModel
        {
            get { return (ToolModel) GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        /// <summary>
        /// Registered under the name "ToolModel", which the CLR property above reads and writes, so
        /// XAML sets it by that name.
        /// </summary>
        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("ToolModel", typeof(ToolModel), typeof(SizeChangeAction),
                                        new PropertyMetadata(null));

        protected override void Invoke(object o)
        {
            if (ToolModel == null)
            {
                // A missing model is logged at fatal level, and no size is reported.
                log.Fatal("ToolModel = null");
                return;
            }
            var isManual = false;

            // isManual is true only when the trigger passed SizeChangedEventArgs. Any other
            // trigger parameter reports false.
            if (o is SizeChangedEventArgs)
                isManual = true;
            // Sizes are truncated and then padded. For example, ActualWidth 400.7 and ActualHeight
            // 300.2 give 400 + 23 = 423 and 300 + 70 = 370. The last argument passed is always
            // false.
            var width = (int)AssociatedObject.ActualWidth + 23;
            var height = (int)AssociatedObject.ActualHeight + 70;
            ToolModel.RaiseToolSizeChanged(width, height, isManual, false);
        }
    }
}
