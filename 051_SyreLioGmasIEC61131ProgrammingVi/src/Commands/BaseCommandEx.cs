using System;
using System.Windows.Forms;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands
{
    using Common.Interfaces;
    using Model;
    using Helper;
    using Settings.Model;
    using Wrappers.W5;
    using SyreLio.Target.Model;

    /// <summary>
    /// Extended base command 
    /// </summary>
    public abstract class BaseCommandEx : BaseCommand
    {
        /// <summary>
        /// base conctructor
        /// </summary>
        protected BaseCommandEx()
            : base()
        {
        }

        /// <summary>
        /// print runtime output message
        /// </summary>
        /// <param name="programmingModel">programming model to print message to</param>
        /// <param name="message">message</param>
        public static void PrintRuntimeMessage(ProgrammingModel programmingModel, string message)
        {
            if (programmingModel == null)
                return;

            // The console event is raised before the project check, so messages still reach the
            // console when no project is open.
            programmingModel.FireRuntimeOutputMessage(message);

            // With no active project, the message goes to the console only.
            if (programmingModel.ActiveProject == null)
                return;

            programmingModel.ActiveProject.Print(message);
        }

        /// <summary>
        /// print build output message
        /// </summary>
        /// <param name="programmingModel">programming model to print message to</param>
        /// <param name="message">message</param>
        public static void PrintBuildMessage(ProgrammingModel programmingModel, string message)
        {
            if (programmingModel == null)
                return;

            // Same order as the runtime variant: console event first, then the active project if
            // there is one.
            programmingModel.FireBuildOutputMessage(message);

            if (programmingModel.ActiveProject == null)
                return;

            programmingModel.ActiveProject.Print(message);
        }

        /// <summary>
        /// print output message
        /// </summary>
        /// <param name="programmingModel">programming model to print message to</param>
        /// <param name="message">message</param>
        public static void PrintMessage(ProgrammingModel programmingModel, string message)
        {
            if (programmingModel == null)
                return;

            // Goes to the general output event rather than the build or runtime one; the active
            // project copy is the same in all three.
            programmingModel.FireOutputMessage(message);

            if (programmingModel.ActiveProject == null)
                return;

            programmingModel.ActiveProject.Print(message);
        }

        /// <summary>
        /// print message
        /// </summary>
        /// <param name="programmingModel">programming model to print message to</param>
        /// <param name="message">message</param>
        /// <param name="isRuntime">is print to runtime console</param>
        public static void PrintMessage(ProgrammingModel programmingModel, string message, bool isRuntime)
        {
            // There is no general-output route here; false means build output, not PrintMessage's
            // general output.
            if (isRuntime)
                PrintRuntimeMessage(programmingModel, message);
            else
                PrintBuildMessage(programmingModel, message);
        }

        #region for src mode
        /// <summary>
        /// Get programming model from parameter
        /// </summary>
        /// <param name="parameter">command parameters</param>
        /// <returns>programming model</returns>
        public ProgrammingModel GetProgrammingModel(Object parameter)
        {
            // Each typed getter returns null both when the converter finds nothing of that type
            // and when the found object is not of the requested class.
            return Convert(parameter, typeof(ProgrammingModel)) as ProgrammingModel;
        }

        /// <summary>
        /// Get project model from parameter
        /// </summary>
        /// <param name="parameter">command parameters</param>
        /// <returns>project model</returns>
        public ProjectModel GetProjectModel(Object parameter)
        {
            return Convert(parameter, typeof(ProjectModel)) as ProjectModel;
        }

        /// <summary>
        /// Get graphic model from parameter
        /// </summary>
        /// <param name="parameter">command parameters</param>
        /// <returns>graphic model</returns>
        public GraphicModel GetGraphicModel(Object parameter)
        {
            return Convert(parameter, typeof(GraphicModel)) as GraphicModel;
        }

        /// <summary>
        /// Get program model from parameter
        /// </summary>
        /// <param name="parameter">command parameters</param>
        /// <returns>program model</returns>
        public ProgramModel GetProgramModel(Object parameter)
        {
            return Convert(parameter, typeof(ProgramModel)) as ProgramModel;
        }

        /// <summary>
        /// Get variable model from parameter
        /// </summary>
        /// <param name="parameter">command parameters</param>
        /// <returns>variable model</returns>
        public VariableModel GetVariableModel(Object parameter)
        {
            return Convert(parameter, typeof(VariableModel)) as VariableModel;
        }

        /// <summary>
        /// Get folder model from parameter
        /// </summary>
        /// <param name="parameter">command parameters</param>
        /// <returns>folder model</returns>
        public FolderModel GetFolderModel(Object parameter)
        {
            return Convert(parameter, typeof(FolderModel)) as FolderModel;
        }

        /// <summary>
        /// Get struct model from parameter
        /// </summary>
        /// <param name="parameter">command parameters</param>
        /// <returns>struct model</returns>
        public StructModel GetStructModel(Object parameter)
        {
            return Convert(parameter, typeof(StructModel)) as StructModel;
        }

        /// <summary>
        /// Get target model from parameter
        /// </summary>
        /// <param name="parameter">command parameters</param>
        /// <returns>target model</returns>
        public TargetModel GetTargetModel(Object parameter)
        {
            return Convert(parameter, typeof(TargetModel)) as TargetModel;
        }

        /// <summary>
        /// Get project container from parameter
        /// </summary>
        /// <param name="parameter">command parameters</param>
        /// <returns>project container</returns>
        public ProjectContainer GetProjectContainer(Object parameter)
        {
            return Convert(parameter, typeof(ProjectContainer)) as ProjectContainer;
        }

        /// <summary>
        /// Get pou container from parameter
        /// </summary>
        /// <param name="parameter">command parameters</param>
        /// <returns>pou container</returns>
        public POUContainer GetPOUContainer(Object parameter)
        {
            return Convert(parameter, typeof(POUContainer)) as POUContainer;
        }

        /// <summary>
        /// Get UDFB instance container from parameter
        /// </summary>
        /// <param name="parameter">command parameters</param>
        /// <returns>UDFB instance</returns>
        public UDFBInstanceModel GetUDFBInstance(Object parameter)
        {
            return Convert(parameter, typeof(UDFBInstanceModel)) as UDFBInstanceModel;
        }

        /// <summary>
        /// Get program container from parameter
        /// </summary>
        /// <param name="parameter">command parameters</param>
        /// <returns>program container</returns>
        public ProgramContainer GetProgramContainer(Object parameter)
        {
            return Convert(parameter, typeof(ProgramContainer)) as ProgramContainer;
        }

        /// <summary>
        /// Get graphic container from parameter
        /// </summary>
        /// <param name="parameter">command parameters</param>
        /// <returns>graphic container</returns>
        public GraphicContainer GetGraphicContainer(Object parameter)
        {
            return Convert(parameter, typeof(GraphicContainer)) as GraphicContainer;
        }

        /// <summary>
        /// Get variable container from parameter
        /// </summary>
        /// <param name="parameter">command parameters</param>
        /// <returns>variable container</returns>
        public VariableContainer GetVariableContainer(Object parameter)
        {
            return Convert(parameter, typeof(VariableContainer)) as VariableContainer;
        }

        /// <summary>
        /// Get editor command argv from parameter
        /// </summary>
        /// <param name="parameter">command parameters</param>
        /// <returns>editor command argv container</returns>
        public EditorCommandArgv GetEditorCommandArgv(Object parameter)
        {
            return Convert(parameter, typeof(EditorCommandArgv)) as EditorCommandArgv;
        }

        /// <summary>
        /// Get view profile from parameter
        /// </summary>
        /// <param name="parameter">command parameters</param>
        /// <returns>view profile container</returns>
        public Profile GetProfile(Object parameter)
        {
            return Convert(parameter, typeof(Profile)) as Profile;
        }

        /// <summary>
        /// Get view profile from parameter
        /// </summary>
        /// <param name="parameter">command parameters</param>
        /// <returns>view profile container</returns>
        public Profile GetProfileEx(Object parameter)
        {
            // A profile passed directly wins over one reached through a variable.
            Profile profile = GetProfile(parameter);
            if (profile != null)
                return profile;

            // When the parameter holds both kinds, the direct profile above has already returned,
            // so this path only runs without one.
            var variable = GetVariableModel(parameter);
            if (variable != null)
                return variable.GetProfile();

            return null;
        }

        /// <summary>
        /// Get windows form tab page from parameter
        /// </summary>
        /// <param name="parameter">command parameters</param>
        /// <returns>tab page</returns>
        public TabPage GetTabPage(Object parameter)
        {
            // The Windows Forms TabPage type is named in full so the converter is asked for that
            // type and not a WPF one of the same name.
            return Convert(parameter, typeof(System.Windows.Forms.TabPage)) as TabPage;
        }

        /// <summary>
        /// Get string from parameter
        /// </summary>
        /// <param name="parameter">command parameters</param>
        /// <returns>string</returns>
        public string GetString(Object parameter)
        {
            return Convert(parameter, typeof(System.String)) as System.String;
        }

        /// <summary>
        /// Get tree view from parameter
        /// </summary>
        /// <param name="parameter">command parameters</param>
        /// <returns>tree view</returns>
        public TreeView GetTreeView(Object parameter)
        {
            return Convert(parameter, typeof(System.Windows.Forms.TreeView)) as TreeView;
        }

        /// <summary>
        /// Get editor object from parameter
        /// </summary>
        /// <param name="parameter">command parameters</param>
        /// <returns>editor interface</returns>
        public Edit GetEditor(Object parameter)
        {
            // Edit is resolved from the imported namespaces; the converter matches on that exact
            // type.
            return Convert(parameter, typeof(Edit)) as Edit;
        }

        /// <summary>
        /// Get user control from parameter
        /// </summary>
        /// <param name="parameter">command parameters</param>
        /// <returns>user control interface</returns>
        public UserControl GetUserControl(Object parameter)
        {
            return Convert(parameter, typeof(System.Windows.Forms.UserControl)) as UserControl;
        }

        /// <summary>
        /// Get pou editor from parameter
        /// </summary>
        /// <param name="parameter">command parameters</param>
        /// <returns>pou editor interface</returns>
        public IPOUEditor GetPOUEditor(Object parameter)
        {
            return Convert(parameter, typeof(IPOUEditor)) as IPOUEditor;
        }

        /// <summary>
        /// Get project model than it can be in other forms from parameter
        /// </summary>
        /// <param name="parameter">command parameters</param>
        /// <returns>project model</returns>
        public ProjectModel GetProjectModelEx(Object parameter)
        {
            // Lookups run in a fixed order and the first hit wins, so when a parameter holds
            // several models the earlier kind decides the project. Reordering these checks can
            // change which project a command works on.
            ProjectModel project = GetProjectModel(parameter);
            if (project != null)
                return project;

            // Unlike the direct ProjectModel, the container's Project may itself be null, and that
            // null is returned without trying later forms.
            ProjectContainer projectContainer = GetProjectContainer(parameter);
            if (projectContainer != null)
                return projectContainer.Project;

            FolderModel folder = GetFolderModel(parameter);
            if (folder != null)
                return folder.Project;

            ProgramModel program = GetProgramModel(parameter);
            if (program != null)
                return program.Project;

            ProgramContainer programContainer = GetProgramContainer(parameter);
            // The Program check lets an empty program container fall through to the remaining
            // forms instead of ending the search.
            if (programContainer != null && programContainer.Program != null)
                return programContainer.Program.Project;

            GraphicModel graphic = GetGraphicModel(parameter);
            if (graphic != null)
                return graphic.Project;

            GraphicContainer graphicContainer = GetGraphicContainer(parameter);
            // As with programs, an empty graphic container does not stop the search.
            if (graphicContainer != null && graphicContainer.Graphic != null)
                return graphicContainer.Graphic.Project;

            VariableModel variable = GetVariableModel(parameter);
            if (variable != null)
                return variable.Project;

            VariableContainer variableContainer = GetVariableContainer(parameter);
            // An empty variable container also lets the search continue to structs, profiles and
            // edit-variables models.
            if (variableContainer != null && variableContainer.Variable != null)
                return variableContainer.Variable.Project;

            StructModel structModel = GetStructModel(parameter);
            if (structModel != null)
                return structModel.Project;

            Profile profile = GetProfile(parameter);
            if (profile != null)
                return profile.Project;

            // Edit-variables models come last, so any other model found in the same parameter
            // takes priority.
            EditVariablesModel editVariables = GetEditVariablesModel(parameter);
            if (editVariables != null)
                return editVariables.Project;

            // Null when none of the listed forms is present.
            return null;
        }

        /// <summary>
        /// Get program model than it can be in variable, graphic form from parameter
        /// </summary>
        /// <param name="parameter">command parameters</param>
        /// <returns>program model</returns>
        public ProgramModel GetProgramModelEx(Object parameter)
        {
            ProgramModel program = GetProgramModel(parameter);
            if (program != null)
                return program;

            ProgramContainer programContainer = GetProgramContainer(parameter);
            // Returns the container's Program even when it is null, without trying other sources.
            if (programContainer != null)
                return programContainer.Program;

            return null;
        }

        /// <summary>
        /// Get graphic model than it can be in variable, program form from parameter
        /// </summary>
        /// <param name="parameter">command parameters</param>
        /// <returns>graphic model</returns>
        public GraphicModel GetGraphicModelEx(Object parameter)
        {
            GraphicModel graphicProgram = GetGraphicModel(parameter);
            if (graphicProgram != null)
                return graphicProgram;

            GraphicContainer graphicContainer = GetGraphicContainer(parameter);
            // An empty graphic container yields null here; the graphic is not looked for
            // elsewhere.
            if (graphicContainer != null)
                return graphicContainer.Graphic;

            return null;
        }

        /// <summary>
        /// Get variable model than it can be in graphic, program form from parameter
        /// </summary>
        /// <param name="parameter">command parameters</param>
        /// <returns>variable model</returns>
        public VariableModel GetVariableModelEx(Object parameter)
        {
            VariableModel variable = GetVariableModel(parameter);
            if (variable != null)
                return variable;

            VariableContainer variableContainer = GetVariableContainer(parameter);
            // An empty variable container yields null here as well.
            if (variableContainer != null)
                return variableContainer.Variable;

            return null;
        }

        /// <summary>
        /// Get edit variables model from parameter
        /// </summary>
        /// <param name="parameter">command parameters</param>
        /// <returns>edit variables model</returns>
        public EditVariablesModel GetEditVariablesModel(Object parameter)
        {
            return Convert(parameter, typeof(EditVariablesModel)) as EditVariablesModel;
        }
        #endregion
    }
}
