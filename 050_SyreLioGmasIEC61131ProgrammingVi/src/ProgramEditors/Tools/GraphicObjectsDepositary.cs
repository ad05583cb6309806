using System.Linq;
using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools
{
    /// <summary>
    /// The graphics of the selected project, by name.
    /// </summary>
    public class GraphicObjectsDepositary : UserControl
    {
        private readonly ListBox listGraphics;

        public GraphicObjectsDepositary()
        {
            listGraphics = new ListBox
            {
                Dock = DockStyle.Fill,
                BorderStyle = BorderStyle.None,
                IntegralHeight = false,
                Name = "listGraphics"
            };
            Controls.Add(listGraphics);
        }

        public GraphicObjectsDepositary(ProjectModel project)
            : this()
        {
            SelectProject(project);
        }

        public ProjectModel Project { get; private set; }

        public void SelectProject(ProjectModel project)
        {
            Project = project;
            UpdateGraphics();
        }

        /// <summary>
        /// Lists the project's graphics again, sorted by name.
        /// </summary>
        public void UpdateGraphics()
        {
            listGraphics.Items.Clear();
            if (Project == null || Project.Graphics == null)
            {
                return;
            }
            foreach (var name in Project.Graphics.Values.Select(graphic => graphic.NameWithoutExtension).OrderBy(name => name))
            {
                listGraphics.Items.Add(name);
            }
        }

        /// <summary>
        /// While the project is debugged the graphics can't be changed, so the list is locked.
        /// </summary>
        public void EnableDebugging(bool enable)
        {
            listGraphics.Enabled = !enable;
        }

        public void CloseProject()
        {
            Project = null;
            listGraphics.Items.Clear();
        }
    }
}
