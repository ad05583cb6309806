/*
 * Closes the window that hosts the associated control, after first updating the bound EditItemsVM.
 * When WithApply is true, the trigger parameter must be a ShowEditTable.CloseEventArgs, and its
 * from and to rows are applied to the view model. Otherwise the view model is only marked as not
 * applied.
 */
using SyreLio.ErrorMapping.Model.Editing;
using SyreLio.ErrorMapping.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace SyreLio.ErrorMapping.View.Action
{
    public class CloseWindowAction : TriggerAction<Control>
    {
        public static readonly DependencyProperty VMProperty =
           DependencyProperty.Register("VM", typeof(EditItemsVM), typeof(CloseWindowAction), new UIPropertyMetadata(null));

        public EditItemsVM VM
        {
            get { return (EditItemsVM)GetValue(VMProperty); }
            set { SetValue(VMProperty, value); }
        }

        public bool WithApply { get; set; }

        protected override void Invoke(object parameter)
        {
            Window w = Window.GetWindow(AssociatedObject);
            if (WithApply)
            {
                Core.UI.WPF.ShowEditTable.CloseEventArgs args = parameter as Core.UI.WPF.ShowEditTable.CloseEventArgs;
                VM.Apply(args.FromRow as CellData, args.ToRow as CellData);
            }
            else
            {
                VM.IsApply = false;
            }
            // The window closes on both branches, after the view model has been updated.
            w.Close();
        }

    }
}
