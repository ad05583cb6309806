namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// The application cycle of a project, as its cycle view shows it.
    /// </summary>
    public class ProjectCycle
    {
        public ProjectCycle(ProjectModel project)
        {
            Project = project;
        }

        public ProjectModel Project { get; private set; }
    }
}
