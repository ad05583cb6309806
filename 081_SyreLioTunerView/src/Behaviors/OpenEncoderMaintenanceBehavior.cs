/*
 * Attaches to a Button so that each click opens a modal encoder maintenance dialog, built on a
 * fresh dialog view model that receives the behavior's bound Sensor and DriveVersion. The click
 * handler is hooked up in OnAttached and removed in OnDetaching. Before the dialog is shown, its
 * owner is set to the main window's native handle.
 */
using System.Windows;
using System.Windows.Interactivity;
using SyreLio.Tuner.Model.Feedback.SerialAbsolute;
using SyreLio.Tuner.ViewModel;
using SyreLio.Tuner.View.Feedback;
using System.Windows.Controls;
using System.Windows.Interop;
using SyreLio.Core.UI;

namespace SyreLio.Tuner.View.Behaviors
{
   public class OpenEncoderMaintenanceBehavior : Behavior<Button>
   {
      #region [Dependency properties..]

      public static readonly DependencyProperty SensorProperty = DependencyProperty.Register("Sensor", typeof(SerialAbsoluteSensorModel), typeof(OpenEncoderMaintenanceBehavior), new UIPropertyMetadata((PropertyChangedCallback)null));

      public SerialAbsoluteSensorModel Sensor
      {
         get { return (SerialAbsoluteSensorModel)GetValue(SensorProperty); }
         set { SetValue(SensorProperty, value); }
      }

      public static readonly DependencyProperty DriveVersionProperty = DependencyProperty.Register("DriveVersion", typeof(System.Version), typeof(OpenEncoderMaintenanceBehavior), new UIPropertyMetadata((PropertyChangedCallback)null));

      public System.Version DriveVersion
      {
         get { return (System.Version)GetValue(DriveVersionProperty); }
         set { SetValue(DriveVersionProperty, value); }
      }

      #endregion [..Dependency properties]

      protected override void OnAttached()
      {
         base.OnAttached();
         // Each click runs Button_Click, so the values used are whatever Sensor and DriveVersion
         // hold at that moment.
         this.AssociatedObject.Click += this.Button_Click;
      }

      protected override void OnDetaching()
      {
         // AssociatedObject may already be gone during detach, so the handler is only removed when
         // it is still present.
         if (this.AssociatedObject != null)
            this.AssociatedObject.Click -= this.Button_Click;
         base.OnDetaching();
      }

      void Button_Click(object sender, RoutedEventArgs e)
      {
         // A new view model is built for every click, so no dialog state carries over between
         // openings.
         EncoderMaintenanceDialogVM context = new EncoderMaintenanceDialogVM()
         {
            Sensor = this.Sensor,
            DriveVersion = this.DriveVersion
         };

         EncoderMaintenanceDialog childWindow = new EncoderMaintenanceDialog() { DataContext = context };

         System.IntPtr mainWindowIntPtr = new WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;
         // Setting Owner through WindowInteropHelper ties the dialog to the main window by its
         // Win32 handle rather than through a WPF Window reference.
         WindowInteropHelper helper = new WindowInteropHelper(childWindow) { Owner = mainWindowIntPtr };

         // ShowDialog blocks this click handler until the dialog closes.
         childWindow.ShowDialog();
      }

   }
}
