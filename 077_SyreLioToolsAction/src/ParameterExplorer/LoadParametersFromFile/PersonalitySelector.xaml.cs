/*
 * Code-behind for a user control with no logic of its own; the constructor only builds the UI
 * defined in its XAML.
 */
using System;
using System.Windows;
using System.Windows.Controls;



namespace SyreLio.Tools.Action.ParameterExplorer.LoadParametersFromFile
{
    /// <summary>
    /// Interaction logic for PersonalitySelector.xaml
    /// </summary>
    public partial class PersonalitySelector : UserControl
    {
       

        public PersonalitySelector()
        {
            InitializeComponent();
        }
    }

}
