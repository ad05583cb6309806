/*
 * Tab control that keeps no project of its own and forwards the IProjectModelContainer Project
 * property to its Parent, so hosted output pages reach the project of the enclosing container.
 */
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.View.TabContainer;


namespace SyreLio.GmasIEC61131Programming.View.Output
{
    public class TabControlWithProject
                : TabControlWithPanelSimple, IProjectModelContainer
    {
        #region IProjectModelContainer Members

        public ProjectModel Project
        {
            get
            {
                // A control with no parent, or whose parent is not a project container, reads as
                // null, and assignments to it are dropped.
                var project = Parent as IProjectModelContainer;
                if (project == null)
                {
                    return null;
                }
                return project.Project;
            }
            set
            {
                var project = Parent as IProjectModelContainer;
                if (project != null)
                {
                    project.Project = value;
                }
            }
        }

        #endregion

        public TabControlWithProject()
        {
        }
    }
}
