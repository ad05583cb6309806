/*
 * Shows the help window bound to a HelpDialogViewModel and brings itself to the front whenever the
 * model's Link changes. The constructor subscribes to the model, and Window_Closed removes that
 * subscription.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Threading;

namespace SyreLio.View.Tools.HelpService
{
    /// <summary>
    /// Interaction logic for HelpDialog.xaml
    /// </summary>
    public partial class HelpDialog : Window
    {
        
        private HelpDialogViewModel ViewModel;

        public HelpDialog(HelpDialogViewModel vm)
        {
            InitializeComponent();
            AllowsTransparency = false;

            DataContext = ViewModel = vm;
            vm.PropertyChanged += new PropertyChangedEventHandler(vm_PropertyChanged);
        }

        void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Link")
            {
                // Bring window to front
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(
                    () =>
                    {
                        if (WindowState == System.Windows.WindowState.Minimized)
                        {
                            WindowState = System.Windows.WindowState.Normal;
                        }
                        this.Activate();
                    }));
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            ViewModel.PropertyChanged -=new PropertyChangedEventHandler(vm_PropertyChanged);
        }
    }
}
