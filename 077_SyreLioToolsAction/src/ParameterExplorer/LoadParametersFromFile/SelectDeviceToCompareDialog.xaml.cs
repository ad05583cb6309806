/*
 * Code-behind for a window whose constructor only loads its XAML layout, and whose one handler,
 * for mouse double clicks, does nothing with the event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SyreLio.Tools.Action.ParameterExplorer.LoadParametersFromFile
{
    /// <summary>
    /// Interaction logic for SelectDeviceToCompareDialog.xaml
    /// </summary>
    public partial class SelectDeviceToCompareDialog : Window
    {
        public SelectDeviceToCompareDialog()
        {
            InitializeComponent();
        }

       
      
     
      
        private void Window_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ///Do Nothing
        }

       
    }
}
