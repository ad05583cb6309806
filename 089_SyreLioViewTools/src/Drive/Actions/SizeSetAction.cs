/*
 * Grid action that reports the grid's rendered size to the tool model, adding 5 to the width and
 * 35 to the height. For example, 300.7×200.2 becomes 305×235, since the casts truncate.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using SyreLio.Core.UI;
using SyreLio.Tools.Model;

namespace SyreLio.View.Tools.Drive.Actions
{
    public class SizeSetAction : TriggerAction<Grid>
    {
        public ToolModel ToolModel
        {
            get { return (ToolModel)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        /// <summary>
        /// Registered under the name "ToolModel", which the ToolModel accessors and XAML use.
        /// Passing no metadata gives a null default.
        /// </summary>
        public static readonly DependencyProperty MessageProperty =
           DependencyProperty.Register("ToolModel", typeof(ToolModel), typeof(SizeSetAction), null);

        public SizeSetAction() : base()
        {

        }

        protected override void Invoke(object o)
        {
            if (ToolModel != null)
            {
                ToolModel.RaiseToolSizeChanged((int)AssociatedObject.ActualWidth + 5, (int)AssociatedObject.ActualHeight + 35);
            }
        }
    }
}
