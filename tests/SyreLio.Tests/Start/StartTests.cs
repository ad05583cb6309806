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
using SyreLio.Ribbons.Core.ViewModel;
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

        /// <summary>
        /// The action types that the parts' code asks ActionsRepository.Instance.GetIAction(typeof(...))
        /// for, as they stand in 001-102, by namespace and assembly.
        /// </summary>
        private static readonly Dictionary<string, string> ActionsTheCodeAsksFor = new Dictionary<string, string>
        {
            { "SyreLio.Activity.Action.Toolset, SyreLio.Activity.Action",
                "ChangeToolsetAction" },
            { "SyreLio.EtherCATDiagnostics.Action, SyreLio.EtherCATDiagnostics.Action",
                "EtherCATDiagnosticsAction EtherCATPIBulkReadAction EtherCATRefreshProcessImageValuesAction " +
                "EtherCATResetDiagnosticsAction EtherCATStatisticsAction EtherCATUpdateOutValueAction" },
            { "SyreLio.Perspectives.Action, SyreLio.Perspectives.Action",
                "AssignToolAction MoveToolsetsAction ResetPerspectiveAction SetLayoutAction" },
            { "SyreLio.Recorder.Action.AnalysisActions, SyreLio.Recorder.Action",
                "AbsAnalysisAction AddAndSubtractAnalysisAction AverageAnalysisAction DifferentiateAnalysisAction " +
                "ExtractBitAnalysisAction FftAnalysisAction InitializeAnalysisModelDescriptorGeneralDataAction " +
                "InitializeAnalysisModelDescriptorOnSignalDataAction " +
                "InitializeAnalysisModelDescriptorOnSignalSetupAction IntegrateAnalysisAction MaskAnalysisAction " +
                "MaxAnalysisAction MinAnalysisAction MultiplyAndDivideAnalysisAction StatisticAnalysisAction " +
                "StepAnalysisAction" },
            { "SyreLio.Recorder.Action.RecorderToolAction, SyreLio.Recorder.Action",
                "AdjustRecorderAvailableDurationsAction AdjustRecorderBufferLengthAction AdjustZoomOfChartsAction " +
                "AutoClearSaveScopeAction AutoSaveOnRecorderStopAction AutoSaveScopeAction AutoScopeAction " +
                "CalculateRiderNicholsInformationAction CalculateStatisticMinMaxIndexes " +
                "CalculateValuesAndStatisticsAction ChangeCursorColorAction ChartChangeBackgroundAction " +
                "ClearRecorderDataAction ConnectRidersAction ConnectXYAction FinalizeAutoRecordingAction " +
                "InitAvailableResolutionsAction InitRecorderTargetAndSignals InitRecorderToolAction " +
                "InitializeSignalsSetupEditorAction LoadRecorderConfigurationFromPathAction " +
                "LoadRecorderConfiguratonAction LoadRecorderOldConfiguratonAction LoadRecordingSetupForCurrentTarget " +
                "LoadScopeAction NewScopeAction PrepareSaveScopeDataForEdvAction RefreshSignalsAction " +
                "RemoveCursorOnActiveChartAction RemoveRiderOnActiveChartAction ResetViewStateAction " +
                "SaveRecorderConfigurationPresetAction SaveRecorderConfiguratonAction " +
                "SaveRecordingSetupForCurrentTarget SaveScopeAction SaveScopeAsSdvAction SaveSignalsSetupAction " +
                "SetChartDataLimitsAction SetChartDataLimitsExtAction SetChartScratchLimitsAction " +
                "SetCursorOnActiveChartAction SetRiderOnActiveChartAction SetupRecordingSignalsAction " +
                "UnZoomAllChartsAction UpdateSignalInChartsFromChartPropertiesAction " +
                "UpdateSignalInChartsFromEditorAction" },
            { "SyreLio.Recorder.Action.RecordingAction, SyreLio.Recorder.Action",
                "StartRecordingAction" },
            { "SyreLio.Tools.Action, SyreLio.Tools.Action",
                "CompareCommand DeleteAllAction DeleteAxisMotionViewAction DriveLoadMultiAxisMotionAction " +
                "DriveSaveMultiAxisMotionAction FilterCommand GetDataAction GmasLoadMultiAxisMotionAction " +
                "GmasSaveMultiAxisMotionAction PlayAction ResetNumOfAxisAction SetNumOfAxisAction StopAction " +
                "UpdateDataAction WriteToGmasAction" },
            { "SyreLio.Tools.Action.CustomCommands, SyreLio.Tools.Action",
                "AddCommandAction ClearCommandMacrosAction CopyCommandsToClipboardAction CustomCommandsExecAction " +
                "CutCommandsAction DeleteCommandsAction DeleteStatusMonitorRowsAction DeselectAllCommandsAction " +
                "DeselectAllStatusMonitorAction EditCustomCommandsAction ExecutionCustomCommandAction " +
                "InsertStatusMonitorRowAction LoadAndPlayCommandsFromFileAction LoadCommandsFromFileAction " +
                "LoadStatusMonitorFileAction MoveDownCommandAction MoveDownStatusMonitorAction MoveUpCommandAction " +
                "MoveUpStatusMonitorAction PasteCommandsAction SaveAllCommandsToFileAction SaveAsAction " +
                "SaveStatusMonitorFileAction SaveTerminalCommandsToFileAction SaveTerminalTraceAction " +
                "SelectAllCommandsAction SelectAllStatusMonitorAction ShowExtendedPrametersAction StartTraceAction" },
            { "SyreLio.Tools.Action.DriveCommands, SyreLio.Tools.Action",
                "ConfigureAxisHomingDS402ParametersAction ConfigureAxisMotionParametersAction DriveStopAction " +
                "HomeDS402Action HomingAction JoggingLeftStartAction JoggingRightStartAction JoggingStopAction " +
                "MotorOnOffAction PositionAbsoluteBeginMotionAction PositionRelativeLeftBeginMotionAction " +
                "PositionRelativeRightBeginMotionAction SaveAxisMotionParametersToDriveModel " +
                "SaveAxisPositionAbsolute0ParametersToDriveModel SaveAxisPositionAbsolute1ParametersToDriveModel " +
                "SaveAxisPositionAbsolute2ParametersToDriveModel SaveAxisPositionRelativeToDriveModel " +
                "SaveAxisUnitModeToDriveModel SaveTorqueCommand1ToDriveModel SaveTorqueCommand2ToDriveModel " +
                "SaveTorqueCommand3ToDriveModel SaveTorqueCommand4ToDriveModel SaveTorqueCommand5ToDriveModel " +
                "SetUnitModeAction SineResetAction SineTesterConfigureAction SineTesterStartAction " +
                "SineTesterStopAction StepperJoggingLeftStartAction StepperJoggingRightStartAction " +
                "StepperPositionAbsoluteBeginMotionAction StepperRelativeLeftBeginMotionAction " +
                "StepperRelativeRightBeginMotionAction StopHomeDS402Action StopRepetitiveAction TorqueCommandAction " +
                "VelocityJoggingLeftStartAction VelocityJoggingRightStartAction" },
            { "SyreLio.Tools.Action.GMAS, SyreLio.Tools.Action",
                "AxisHomeAction AxisHomeDS402Action AxisJoggingLeftAction AxisJoggingRightAction " +
                "AxisMoveAbsoluteAction AxisMoveRelativeLeftAction AxisMoveRelativeRightAction AxisMoveTorqueAction " +
                "AxisOnOffAction AxisResetAction AxisSetModeAction AxisStopAction AxisZeroPositionAction " +
                "ConfigureGmasGroupParametersAction ConfigureGmasHoming402ParametersAction " +
                "ConfigureGmasMotionParametersAction GmasSetDefaultAxesAction " +
                "UpdateGroupMotionToolWithCommandParameters" },
            { "SyreLio.Tools.Action.GmasParameterExplorer, SyreLio.Tools.Action",
                "CreateGMASGridTreeAction LoadGmasParametersFromFileAction SaveAsGmasParametersToFileAction " +
                "SaveGmasParametersToFileAction" },
            { "SyreLio.Tools.Action.ModbusConfiguration, SyreLio.Tools.Action",
                "CloseServicesAction" },
            { "SyreLio.Tools.Action.ParameterExplorer, SyreLio.Tools.Action",
                "FillDriveValuesAction FillDriveValuesFromFileAction FillExpandedRows " +
                "FillGmasSystemValuesFromFileAction FillGmasValuesFromFileAction FillSystemDriveValuesFromFileAction " +
                "LoadDriveAction LoadDriveDataAction LoadGmasAction LoadGmasDataAction LoadParametersFromFileAction " +
                "NextDifferenceAction PrevDifferentAction SaveAsDriveParametersAction " +
                "SaveAsSystemParametersToFileAction SaveDriveAction SaveDriveParametersAction SaveGmasAction " +
                "SaveSystemParametersToFileAction SearchNextAction SearchPrevAction ValueFromFileAction" },
            { "SyreLio.View.Main.Actions, SyreLio.View.Main.Actions",
                "SaveTerminalCommandsAction SerilizeSettingsModelAction" },
            { "SyreLio.Workspace.Action, SyreLio.Workspace.Action",
                "ChangeToMaestroOperationModeAction ChangeToMaestroPreOpModeAction ConnectGatewaysAction " +
                "ConnectMaestroAfterConfigAction ConnectSingleAxisTargetAction ConnectToMaestroAction " +
                "CreateGoldDriveTargetAction DisconnectAnyTargetAction DisconnectGatewaysAction " +
                "DownloadMaestroResourceAction FetchMaestroTargetsAction GetNetwotkTargetParamsAction " +
                "LoadAllMaestroMotionParametersAction LoadMaestroResourceFileAction LoadSelectionsTargetAction " +
                "LoadWorkspaceAction ResetMaestroAction SaveSettingsAction SaveTargetSelectionAction " +
                "SaveWorkspaceAction SaveWorkspaceAsAction SaveWorkspaceExpandAction SelectWorkspaceAction " +
                "UploadMaestroPersonalityAction UploadMaestroResourceAction UploadSingleAxisPersonalityAction " +
                "UseWorkspaceAsDefaultAction WriteDriveCommandsToFileAction" },
            { "SyreLio.Workspace.Action.TargetCreation, SyreLio.Workspace.Action",
                "CreateDriveMaestroGatewayTargetAction" },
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
                // A Windows Forms control that an object makes leaves the thread a Forms context that
                // nothing pumps here: a model kept after the test (the event logger's receiver) made
                // in it would wait on it for ever, so each object is made with none.
                System.Threading.SynchronizationContext.SetSynchronizationContext(null);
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
            foreach (var actions in ActionsTheCodeAsksFor)
            {
                string[] namespaceAndAssembly = actions.Key.Split(',');
                foreach (var name in actions.Value.Split(' '))
                {
                    Type type = Type.GetType(namespaceAndAssembly[0] + "." + name + "," + namespaceAndAssembly[1], true);
                    Assert.True(ActionsRepository.Instance.GetIAction(type) != null, string.Format("{0} is not defined", type.Name));
                }
            }
        }

        /// <summary>
        /// The ribbon builds a tab only for a tab view model (072's RibbonViewModelBase) whose ViewType
        /// is a view holding the tab item under its ViewKey, and a tool's panel only for a panel view
        /// model (DynamicToolVM) with a ViewType. The views are WPF UserControls, which can't load
        /// under Mono: a view that needs WPF is built; one whose type can't be found is not.
        /// </summary>
        [Fact]
        public void EveryRibbonViewModelNamesABuiltView()
        {
            var faults = new List<string>();
            foreach (var definition in DefinedObjects())
            {
                string id = (string)definition.Attribute("id");
                // Found without being set up: a tab view model whose fields are WPF types (the
                // recording tab's) can't be set up here but is still one.
                Type type = Type.GetType((string)definition.Attribute("type"), false);
                bool tab = DerivesFrom(type, typeof(RibbonViewModelBase));
                if (!tab && !DerivesFrom(type, typeof(DynamicToolVM)))
                    continue;
                string view = PropertyValue(definition, "ViewType");
                if (string.IsNullOrEmpty(view))
                    faults.Add(id + " names no ViewType");
                else if (!IsBuilt(view))
                    faults.Add(string.Format("{0}'s ViewType {1} is not built", id, view));
                else if (tab && string.IsNullOrEmpty(PropertyValue(definition, "ViewKey")))
                    faults.Add(id + " names no ViewKey");
            }
            Assert.True(faults.Count == 0, "Ribbon view models without their view: " + string.Join("; ", faults));
        }

        /// <summary>
        /// Follows the base classes, which needs no layout of the type's fields (IsAssignableFrom does,
        /// and fails on WPF ones); false for a type whose base class needs WPF (a view).
        /// </summary>
        private static bool DerivesFrom(Type type, Type baseType)
        {
            try
            {
                for (; type != null; type = type.BaseType)
                    if (type == baseType)
                        return true;
            }
            catch (TypeLoadException)
            {
            }
            catch (IOException)
            {
            }
            return false;
        }

        private static string PropertyValue(XElement definition, string name)
        {
            return definition.Elements().Where(e => e.Name.LocalName == "property" && (string)e.Attribute("name") == name)
                .Select(e => (string)e.Attribute("value")).FirstOrDefault();
        }

        /// <summary>Whether the class is built: it loads, or fails to load only for want of WPF.</summary>
        private static bool IsBuilt(string typeName)
        {
            try
            {
                return Type.GetType(typeName, true) != null;
            }
            catch (Exception e) when (NeedsWpf(e))
            {
                return true;
            }
            catch (TypeLoadException)
            {
                return false;
            }
            catch (IOException)
            {
                return false;
            }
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
