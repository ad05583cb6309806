/*
 * Fills a drop-down with the data type names of the project reached through the edited object's
 * IProjectContainer, reading them entry by entry from the DBSrv type database. The editor returns
 * the selected name, or else the prior value, with BOOL as the default when neither exists.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SyreLio.Core.UI.DynamicProperty;
using SyreLio.GmasIEC61131Programming.Wrappers.K5;

namespace SyreLio.GmasIEC61131Programming.Model.TypeEditors
{
    public class ProgramParameterDataTypeEditor : DropDownUITypeEditor
    {
        protected override bool FillListBoxItems(ListBox listBox, System.ComponentModel.ITypeDescriptorContext context, object value)
        {
            ProjectModel projectModel = null;
            var projObj = context.Instance as IProjectContainer;
            if (projObj != null)
            {
                projectModel = projObj.Project;
            }

            // Without a project there is no database to query, so the list stays empty and false
            // is returned.
            if (projectModel == null)
            {
                return false;
            }

            uint nSize = 0;
            // This count sizes the identifier array that GetTypes fills and also bounds the loop
            // below.
            uint nbType = DBSrv.GetNbType(projectModel.DatabaseClient, projectModel.DatabaseProject);
            var identifierArray = new uint[nbType];
            DBSrv.GetTypes(projectModel.DatabaseClient, projectModel.DatabaseProject, identifierArray);

            for (uint index = 0; index < nbType; index++)
            {
                // Each description comes back as an ANSI string pointer, and nSize is passed by
                // reference and shared across all iterations.
                string typeName = Marshal.PtrToStringAnsi(DBSrv.GetTypeDesc(projectModel.DatabaseClient, projectModel.DatabaseProject, identifierArray[index], ref nSize));

                // Blank names and the placeholder "?type?" in any letter case are left out of the
                // list.
                if (string.IsNullOrWhiteSpace(typeName)
                    || string.Compare(typeName, "?type?", StringComparison.OrdinalIgnoreCase) == 0
                   )
                {
                    continue;
                }

                listBox.Items.Add(typeName);
            }

            listBox.SelectedItem = value;
            return true;
        }

        protected override object PrepareValidReturnValue(ListBox listBox, System.ComponentModel.ITypeDescriptorContext context, object value)
        {
            if (listBox.SelectedItems.Count > 0)
            {
                value = listBox.SelectedItems[0];
            }

            return value ?? "BOOL";
        }

        protected override object PrepareInvalidReturnValue(System.ComponentModel.ITypeDescriptorContext context, object value)
        {
            return value ?? "BOOL";
        }
    }
}
