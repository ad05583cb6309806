/*
 * Trigger action that closes the window hosting its associated control. When WithApply is set, it
 * first passes the row range from a CloseEventArgs parameter to the bound IApplyAble's Apply.
 */
using SyreLio.Core.UI.WPF.ShowEditTable;
using SyreLio.Tuner.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace SyreLio.Tuner.View.Actions
{
    public class CloseWindowAction : TriggerAction<Control>
    {
        public bool WithApply { get; set; }

        public static readonly DependencyProperty VMProperty =
            DependencyProperty.Register("VM", typeof(IApplyAble), typeof(CloseWindowAction), new UIPropertyMetadata(null));

        public IApplyAble VM
        {
            get
            {
                return (IApplyAble)GetValue(VMProperty);
            }
            set
            {
                SetValue(VMProperty, value);
            }
        }

        protected override void Invoke(object parameter)
        {
            Window w = Window.GetWindow(AssociatedObject);

            if (WithApply)
            {
                // With WithApply set, the trigger parameter must be a CloseEventArgs and VM must
                // be bound. Apply runs before Close, while the window is still open.
                CloseEventArgs args = parameter as CloseEventArgs;

                VM.Apply(args.FromRow, args.ToRow);
            }

            w.Close();
        }
    }
}
