/*
 * A WPF window that only loads its layout from markup and adds no logic.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SyreLio.Tools.Action.ModbusConfiguration
{
    /// <summary>
    /// Interaction logic for AddData.xaml
    /// </summary>
    public partial class AddData : Window
    {
        public AddData()
        {
            // Builds the controls declared in the window's XAML; without this call the window
            // opens empty.
            InitializeComponent();
        }
        
    }
}
