using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace SyreLio.GmasIEC61131Programming.Model.TypeEditors
{
    /// <summary>
    /// A class of <see cref="UITypeEditor"/> for <see cref="ProgramParameters"/>
    /// </summary>
    public class ProgramParametersTypeEditor : UITypeEditor
    {
        #region Editing Mode determination
        /// <summary>
        /// Gets the value that indicates whether the property value can be painted
        /// Window presents the <see cref="DropDown"/> button in this case
        /// </summary>
        /// <param name="context">The computer type descriptor context</param>
        /// <returns>False</returns>
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            // Returning false keeps the grid from drawing a preview box beside the value.
            return false;
        }

        /// <summary>
        /// Gets the value that indicates the editor style <see cref="UITypeEditor"/> for a property
        /// </summary>
        /// <param name="context">The computer type descriptor context</param>
        /// <returns><see cref="DropDown"/></returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // The DropDown style makes the grid show the arrow button that leads into EditValue.
            return UITypeEditorEditStyle.DropDown;
        }

        /// <summary>
        /// A drop-down window can be resized
        /// </summary>
        public override bool IsDropDownResizable
        {
            get { return true; }
        }
        #endregion

        #region Property displaying and editing
        /// <summary>
        /// Method invokes custom UI for property
        /// </summary>
        /// <param name="context">The computer type descriptor context</param>
        /// <param name="provider">The service provider</param>
        /// <param name="value">The old value of property</param>
        /// <returns>The new value of property</returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Without a drop-down service there is no way to show the control, so the incoming
            // value falls through unchanged, or is replaced by an empty ProgramParameters when it
            // is null.
            IWindowsFormsEditorService windowsService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (windowsService != null)
            {
                // Resolve the source for the program parameters
                ProgramParameters programParameters = value as ProgramParameters;

                // Resolve the project: from the parameters or from the setiing description
                ProjectModel project = programParameters != null && programParameters.Program != null ? programParameters.Program.Project : null;

                // A flag of the project presence
                bool projectProvided = false;

                // No project resolved from the parameters
                if (project == null)
                {
                    // IProjectContainer
                    IProjectContainer projectContainer = context.Instance as IProjectContainer;
                    // The container is asked only when the parameters carry no program; a project
                    // found this way is flagged so it can be handed to the control.
                    if (projectContainer != null)
                    {
                        // Retrieve the project
                        project = projectContainer.Project;

                        // Set the presence flag
                        projectProvided = project != null;
                    }
                }

                // Exclusive condirion: we have to deal with programs
                if (project != null)
                {
                    // The control
                    ProgramParametersControl programParametersControl = 
                        new ProgramParametersControl() { Parameters = programParameters };

                    // Provide the project, if in need
                    if (projectProvided)
                    {
                        // The project is set only when it came from the container; when it came
                        // from the parameters, the control already reaches it through
                        // Parameters.Program.
                        programParametersControl.Project = project;
                    }

                    // Show the control
                    windowsService.DropDownControl(
                        programParametersControl);

                    // Retrieve the value
                    value = programParametersControl.Parameters;
                }
            }

            // Return the value
            return value ?? new ProgramParameters(null);
        }
        #endregion
    }
}
