using System.ComponentModel;
using System.Windows.Forms;
using SyreLio.Core.UI.DynamicProperty;

namespace SyreLio.GmasIEC61131Programming.Model.TypeEditors
{
    /// <summary>
    /// A class of <see cref="UITypeEditor"/> for <see cref="ProgramModel"/>
    /// </summary>
    public class ProgramParentsTypeEditor : DropDownUITypeEditor
    {
        /// <summary>
        /// Overrided method fills the ListBox with the available parents
        /// </summary>
        /// <param name="listBox">ListBox</param>
        /// <param name="context">The computer type descriptor context</param>
        /// <param name="value">The old value of property</param>
        /// <returns>True if method completed</returns>
        protected override bool FillListBoxItems(ListBox listBox, 
            ITypeDescriptorContext context, object value)
        {
            // Resolve the program
            ProgramProperties program = context.Instance as ProgramProperties;

            // Just for SFC
            if (program == null || program.Project == null)
            {
                // Returning false leaves the list empty; parents are offered only when the
                // instance is a ProgramProperties attached to a project.
                return false;
            }

            // Retrieve a list of available parents
            string[] parents = program.Project.GetProgramNames(ProgramSection.SFC);
            
            // Just for SFC
            if (parents == null || parents.Length == 0)
            {
                // Only SFC programs are listed as candidates, and an empty list is treated the
                // same as a failure.
                return false;
            }

            // Fill the list
            foreach (string parent in parents)
            {
                // Items are plain program names, so the chosen value is a name and not a
                // ProgramModel.
                listBox.Items.Add(parent);
            }

            //  Complete
            return true;
        }
    }
}
