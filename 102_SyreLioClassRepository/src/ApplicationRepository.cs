/*
 * Builds one process-wide Spring.NET XML application context and registers it as the factory of
 * ClassFactory.Instance. Init first constructs and discards one object of a type from each plugin
 * area, which loads those types' assemblies before the XML definitions are read. It then creates
 * the context on the first call only. ApplicationContext exposes the same context that
 * ClassFactory uses.
 */
using Spring.Context;
using Spring.Context.Support;
using SyreLio.Core.Base;



namespace SyreLio.ClassRepository
{
    public static class ApplicationRepository
    {
        static ApplicationRepository()
        {
        }

        /// <summary>
        /// Null until the first Init call; after that, it is shared by every caller and never
        /// replaced.
        /// </summary>
        private static IApplicationContext _applicationContext;

        public static IApplicationContext ApplicationContext { get { return _applicationContext; } }

        /// <summary>
        /// Only the first call uses path and testMode. Later calls still construct the plugin types
        /// but keep the existing context.
        /// </summary>
        public static void Init(string path, bool testMode = false)
        {
            DummyInit();

            new Workspace.Action.ConnectMaestroAfterConfigAction();

            if (_applicationContext == null)
            {
                // Because of this order, ClassFactory's TestMode is already set when the
                // XmlApplicationContext constructor runs and before the context becomes its
                // factory.
                ClassFactory.Instance.TestMode = testMode;

                _applicationContext = new XmlApplicationContext(path);

                ClassFactory.Instance.Factory = _applicationContext;

            }


        }

        /// <summary>
        /// Each statement only creates an object and drops it. Removing a line stops this method
        /// from loading that type's assembly.
        /// </summary>
        private static void DummyInit()
        {

            new GmasScriptManager.Command.InsertScriptCommandCommand();

            #region GallerexToolsPlugin

            new Tools.Command.GMAS.AxisOnOffCommand();

            #endregion //GallerexToolsPlugin

            #region WorkspacePlugin

            new Workspace.Command.GetMaestroNetworkTargetModelParentCommand();

            #endregion //WorkspacePlugin

            #region EtherCATConfigPlugin

            new EtherCATConfig.Command.StartEtherCATConfigCommand();

            #endregion //EtherCATConfigPlugin

            #region VolkPlugin

            new DriveProgramming.Command.CompileCommand();


            #endregion //VolkPlugin

            new Tuner.Command.RevertCommand();

            #region AutomationUIPlugin

            new Workspace.Action.SaveSettingsAction();


            new View.Main.Actions.SerilizeSettingsModelAction();



            new Perspectives.Action.AssignToolsetAction();




            #endregion //AutomationUIPlugin





            #region EtherCATDiagnosticsPlugin

            new EtherCATDiagnostics.Action.EtherCATRefreshProcessImageValuesAction();


            #endregion //EtherCATDiagnosticsPlugin

            #region ErrorMappingPlugin

            new ErrorMapping.ViewModel.Commands.ErrorMappingSaveAllFilesCommand();


            #endregion //ErrorMappingPlugin



            #region RecorderPlugin

            new Recorder.Command.StartCommand();



            #endregion //RecorderPlugin

            #region EtherCATConfigPlugin

            new EtherCATConfig.ViewModel.EtherCATTree.EtherCATTreeModel();



            #endregion //EtherCATConfigPlugin



            #region GmasConfiguratorPlugin

            // View and ViewModel types are constructed the same way, so their constructors run in
            // full on every Init call.
            new GmasConfigurator.View.AxisFeedbackPageView();

            new GmasConfigurator.Commands.GmasConfiguratorApplyAllCommand();

            #endregion //GmasConfiguratorPlugin

            #region EtherCATConfigPlugin

            new EtherCATConfig.View.Actions.DialogResultAction();


            #endregion //EtherCATConfigPlugin

            #region VolkPlugin

            new DriveProgramming.ViewModel.ContextMenu.ActiveProjectEnabledSetupCommand();


            #endregion //VolkPlugin





        }





    }
}
