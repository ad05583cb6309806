using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Xml.Linq;
using Spring.Objects.Factory;
using SyreLio.Activity.Action;
using SyreLio.Controller.Action;
using SyreLio.Controller.Command;
using SyreLio.Core.Base;
using SyreLio.Tools.Model;
using SyreLio.View.Main.Actions;
using Xunit;

namespace SyreLio.Tests.Start
{
    /// <summary>
    /// The start (SyreLio/App) hands the shipped definitions file to ApplicationRepository.Init.
    /// Init can't run under Mono: before it loads the file it creates one class of each plug-in
    /// part, WPF views among them. So the file is loaded the way Init loads it (an
    /// XmlApplicationContext handed to ClassFactory) and given to the tool model factory, as the
    /// start does next. An object whose type, or whose making, needs WPF classes that Mono lacks
    /// (views, windows, collection views) is passed over.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// The ids that the parts' code asks ClassFactory.Instance.GetObject, CommandRepository.GetCommand
        /// and ToolModelFactory.GetToolModel for by name: the string literals of those calls and the id
        /// constants they pass (the commands' ...Id fields, 072's RIBBON_TYPES_BY_TOOL_ID and
        /// DYNAMIC_TOOL_TYPES_BY_TOOL_ID), as they stand in 001-102.
        /// </summary>
        private static readonly string[] IdsTheCodeAsksFor = (
            "AddDriveGatewayConnectionCommand AddIODeviceMaestroCanCommand AddVirtualDeviceCommand AttachToProjectTaskCommand " +
            "AutomatedIdentificationExperimentPauseCommand AutomatedIdentificationExperimentRunCommand " +
            "AutomatedIdentificationExperimentSmoothStopCommand AutomatedIdentificationExperimentStopCommand BuildProjectTaskCommand " +
            "ClearWorkspaceCommand CompileProjectIECCommand ConnectDeviceCommand ConnectGatewaysCommand " +
            "CreateFloatingReplicationWindowCommand CreateFloatingWindowCommand CreateGmasCanCommand CreateGmasEthercatCommand " +
            "CreateGoldDriveCommand CreatePmasCanCommand CreatePmasEthercatCommand CreateSimplIQDriveCommand CreateTargetGroupCommand " +
            "DetachFromProjectIECCommand DisconnectDeviceCommand DisconnectGatewaysCommand DownloadFirmwareBootModeStateLauncherCommand " +
            "DownloadParametersHandlingDialogCommand DownloadTableToDriveCommand DriveForbiddenCommands DriveUPBuildCommand " +
            "DriveUPCompileCommand DynamicToolTypesByToolID EditEtherCATConfigCommand EditorTooltipView EditorTooltipViewModel " +
            "EmergencyStopCommand EmptyToolView ExpertTunningToolViewModel GMASExtraParameters GenerateCamFiles " +
            "GetMaestroNetworkTargetModelParentCommand GetSolutionInfoCommand GmasConfiguratorApplyCommand GmasConfiguratorRevertCommand " +
            "GmasConfiguratorSaveGmasCommand GmasConfiguratorToolViewModel GmasConfiguratorWriteGroupParametersCommand " +
            "GmasScriptAxisCommandRepository GmasScriptGroupCommandRepository GmasScriptIOCommandRepository " +
            "GmasScriptIndependentCommandRepository GoToLineViewModel GoToLineWindow ImportEtherCATConfigFileCommand InvertTableCommand " +
            "KinematicNames LoadTableFromDriveCommand LoadTableOutputCompareCommand LoadWorkspaceCommand ModbusLoadCommand " +
            "ModbusSaveCommand ModuloObtainFromDriveCommand MoveAndSettleExperimentPauseCommand MoveAndSettleExperimentRunCommand " +
            "MoveAndSettleExperimentSmoothStopCommand MoveAndSettleExperimentStopCommand NewEtherCATConfigCommand NewProjectView NewProjectViewModel NewWorkspaceCommand " +
            "OpModeCommand OpenDataTypesEditorIECCommand OpenDictionaryEditorIECCommand OpenGlobalDefinesEditorIECCommand " +
            "OpenGraphicEditorIECCommand OpenProfilesEditorIECCommand OpenProgramEditorIECCommand PauseDebuggingProjectIECCommand " +
            "PreOpModeCommand ProceedKeyDownCommand ReadGroupParametersCommand ReadParametersCommand RecordVariablesMappingView " +
            "RemoveDeviceWithConfirmationCommand RemoveFolderIECCommand RemoveGraphicIECCommand RemoveProgramIECCommand " +
            "RemoveProjectIECCommand ResetMaestroCommand ResetMaestroCriticalErrorCommand RibbonTypesByToolID SaveECAM_File " +
            "SaveTableOutputCompareCommand SaveWorkspaceAsCommand SaveWorkspaceCommand ShowContextMenuDataTypesIECCommand " +
            "ShowContextMenuFolderIECCommand ShowContextMenuGlobalDefinesIECCommand ShowContextMenuGlobalVariablesIECCommand " +
            "ShowContextMenuGraphicIECCommand ShowContextMenuProfilesIECCommand ShowContextMenuProgramIECCommand " +
            "ShowContextMenuProgrammingIECCommand ShowContextMenuProjectIECCommand ShowContextMenuTargetIECCommand SimulationRunCommand " +
            "SimulationStopCommand SingleCycleProjectTaskCommand SolutionInfoIECCommand StartDebuggingProjectTaskCommand " +
            "StartProjectTaskCommand StepIntoProjectTaskCommand StepOutProjectTaskCommand StepOverProjectTaskCommand " +
            "StopProjectTaskCommand ToolModelViewMap TunerApplyCommand TunerRevertCommand UpdateEtherCatInitCommand " +
            "UploadParametersHandlingDialogCommand UploadsAndDownloadsLauncherCommand VerifyThatMaestroHardwareIsEthercatCommand " +
            "WaitStateCommand WorkspaceFilesDownloadLauncherCommand WriteParametersCommand").Split(' ');

        /// <summary>The actions the start itself takes from ActionsRepository (SyreLio/App.xaml.cs).</summary>
        private static readonly Type[] ActionsTheStartRuns =
        {
            typeof(DeserilizeSettingsModelAction), typeof(LoadTerminalCommands), typeof(EASAppClosingAction), typeof(EASAppFinalCloseAction),
            typeof(SystemConfigurationActivitySelectionAction), typeof(DriveSetupAndMotionActivitySelectionAction),
            typeof(DriveProgrammingSelectionAction), typeof(GmasSetupAndMotionActivitySelectionAction), typeof(GmasProgrammingActivitySelectionAction)
        };

        private static IEnumerable<XElement> DefinedObjects()
        {
            return XDocument.Load("services.xml").Root.Elements().Where(e => e.Name.LocalName == "object");
        }

        [Fact]
        public void CreatesEveryDefinedObjectThroughTheProgramsJoins()
        {
            Definitions.Load();

            foreach (var definition in DefinedObjects())
            {
                string id = (string)definition.Attribute("id");
                Type type = TypeUnderMono((string)definition.Attribute("type"));
                if (type == null)
                    continue;
                object served = typeof(IToolModel).IsAssignableFrom(type) ? ToolModelFactory.Instance.GetToolModel(id)
                    : typeof(ICommand).IsAssignableFrom(type) ? CommandRepository.Instance.GetCommand(id)
                    : ClassFactory.Instance.GetObject(id);
                if (served != null)
                    continue;
                try
                {
                    ClassFactory.Instance.Factory.GetObject(id); // throws why it can't be created
                }
                catch (ObjectCreationException e) when (NeedsWpf(e))
                {
                    continue;
                }
                Assert.True(false, string.Format("'{0}' ({1}) is not served", id, type));
            }
        }

        [Fact]
        public void DefinesEveryObjectTheCodeAsksFor()
        {
            Definitions.Load();

            var names = new HashSet<string>(DefinedObjects().SelectMany(d =>
                ((string)d.Attribute("id") + " " + (string)d.Attribute("name")).Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries)));
            foreach (var id in IdsTheCodeAsksFor)
                Assert.True(names.Contains(id), string.Format("'{0}' is not defined", id));
            foreach (var type in ActionsTheStartRuns)
                Assert.True(ActionsRepository.Instance.GetIAction(type) != null, string.Format("{0} is not defined", type.Name));
        }

        /// <summary>
        /// The toolset shows a tool in the view ToolViewFactory makes for it: the view that
        /// ToolModelViewMap names for the tool's id. Every tool of the definitions maps to a defined
        /// view whose class is built; a view can't be made here only for want of WPF.
        /// </summary>
        [Fact]
        public void MapsEveryToolToAViewThatIsBuilt()
        {
            Definitions.Load();
            object map = ClassFactory.Instance.GetObject("ToolModelViewMap");
            var views = (Dictionary<string, string>)map.GetType().GetProperty("Map").GetValue(map, null);

            foreach (var definition in DefinedObjects())
            {
                Type type = TypeUnderMono((string)definition.Attribute("type"));
                if (type == null || !typeof(IToolModel).IsAssignableFrom(type))
                    continue;
                string tool = (string)definition.Attribute("id");
                string view;
                Assert.True(views.TryGetValue(tool, out view), string.Format("'{0}' maps to no view", tool));
                try
                {
                    Assert.NotNull(ClassFactory.Instance.Factory.GetObject(view));
                }
                catch (ObjectCreationException e) when (NeedsWpf(e))
                {
                }
            }
        }

        /// <summary>
        /// The defined type, or null where it can't load here (WPF views and windows: Mono has no
        /// PresentationFramework), found as the definitions' reader finds it and set up as its
        /// creation sets it up.
        /// </summary>
        private static Type TypeUnderMono(string typeName)
        {
            try
            {
                Type type = Type.GetType(typeName, false);
                if (type != null)
                    RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                return type;
            }
            catch (TypeLoadException)
            {
                return null;
            }
            catch (IOException)
            {
                return null;
            }
        }

        /// <summary>Whether the object can't be made here because it, or what it is made of, needs WPF.</summary>
        private static bool NeedsWpf(Exception error)
        {
            for (; error != null; error = error.InnerException)
                if ((error is TypeLoadException || error is IOException) && WpfAssemblies.Any(error.Message.Contains))
                    return true;
            return false;
        }

        private static readonly string[] WpfAssemblies = { "PresentationFramework", "PresentationCore", "WindowsFormsIntegration" };
    }
}
