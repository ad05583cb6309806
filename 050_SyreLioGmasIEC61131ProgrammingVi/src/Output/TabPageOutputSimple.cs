/*
 * Base output page that records which kind of output it shows, holds one ListBoxEx attached after
 * construction, and reaches its project through its parent control. OutputType is fixed by the
 * constructor and InnerList stays null until AddInnerList runs. Project reads and writes go to the
 * parent only when that parent implements IProjectModelContainer, so a detached page returns null
 * and ignores assignments.
 */
using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.View.TabContainer;


namespace SyreLio.GmasIEC61131Programming.View.Output
{
    public class TabPageOutputSimple
            : TabPageWithColorSimple, IProjectModelContainer
    {
        public TabPageOutputSimple(string label, OutputType type)
            : base(label)
        {
            OutputType = type;
        }

        /// <summary>
        /// Type of output
        /// </summary>
        public OutputType OutputType { get; protected set; }

        /// <summary>
        /// Get internal list
        /// </summary>
        public ListBoxEx InnerList { get; protected set; }


        /// <summary>
        /// Add inner list
        /// </summary>
        /// <param name="innerList"></param>
        public void AddInnerList(ListBoxEx innerList)
        {
            // The list is hosted on this page before it is stored, so InnerList always refers to a
            // control already in Controls; a second call adds another list and replaces the
            // reference.
            Controls.Add(innerList);
            InnerList = innerList;
        }


        #region IProjectModelContainer Members

        public ProjectModel Project
        {
            get
            {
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



        /// <summary>
        /// Get or set last project name associated with this output
        /// </summary>
        public string LastProjectName {get; set;}

    }
}
