using System.Windows;

namespace SyreLio.DriveProgramming.View
{
    /// <summary>
    /// New project dialog of the drive programming (new project, save project as): the project's
    /// name, folder and program over NewProjectViewModel, whose Create and Cancel close it.
    /// </summary>
    public partial class NewProjectView : Window
    {
        public NewProjectView()
        {
            InitializeComponent();
        }
    }
}
