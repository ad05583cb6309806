/*
 * Enables a reset of a maestro's fatal error and runs that reset behind a wait indicator.
 * CanExecute accepts either a workspace tree node or a maestro model. It then requires a non-CAN
 * maestro that is connected, in fatal error and at or above a minimum version. Execute builds a
 * LoadingControl whose Command is the nested command and whose CommandParameter is the original
 * parameter. That nested command creates the reset action.
 */
using System;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.Core.Base;
using SyreLio.Core.UI.Tree;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Workspace.Model.WorkspaceTree;
using System.Windows;
using SyreLio.Workspace.Command.Properties;
using SyreLio.Workspace.Action;
using SyreLio.Core.UI.WPF.LoadingControls;

namespace SyreLio.Workspace.Command
{
    public class ResetMaestroCriticalErrorCommand : ICommand
    {
        /// <summary>
        /// Public string key for this command; a mutable static field.
        /// </summary>
        public static string CommandId = "ResetMaestroCriticalErrorCommand";

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            MaestroTargetModel maestro = null;
            // Any other parameter type leaves maestro null and is rejected below.
            if (parameter is WorkspaceTreeNodeModel)
            {
                WorkspaceTreeNodeModel workspaceTreeItem = parameter as WorkspaceTreeNodeModel;
                if (workspaceTreeItem == null || workspaceTreeItem.Target == null)
                    return false;
                // A node whose target is not a MaestroTargetModel yields null here, which the next
                // check turns into false.
                maestro = workspaceTreeItem.Target as MaestroTargetModel;
            }
            else if (parameter is MaestroTargetModel) 
                maestro = parameter as MaestroTargetModel;


            // Every one of these conditions must pass: a CAN maestro, a disconnected one or one
            // without a fatal error is never eligible.
            if (maestro == null || maestro.IsCanMaestro() || !maestro.Connected || !maestro.IsFatalError)
                return false;         

            // Maestros older than the new configuration file format version are excluded even when
            // they are in fatal error.
            return maestro.GetComparableVersion() >= Core.Base.Strings.NotationConventions.GmasNewConfigFileFormatVersion;           
        }


        public void Execute(object parameter)
        {
            // wait Indicator during the operations

            LoadingControl loadingControl = new LoadingControl()
            {
                LoadingText = Properties.Resource.ResetingGmasCriticalError,
                Command = new ResetMaestroCriticalErrorCommandDuringLoader(),
                CommandParameter = parameter
            };


            // Execute itself performs no reset; it starts the loading control that holds the
            // nested command and the untouched parameter.
            loadingControl.StartLoading();    
        }

        /// <summary>
        /// This command will be processed during the loading progress.
        /// </summary>
        private class ResetMaestroCriticalErrorCommandDuringLoader : ICommand
        {
            private static readonly ILog log = LogManager.GetLogger(typeof(ResetMaestroCriticalErrorCommand));
            
            /// <summary>
            /// Always true, because eligibility is decided by the outer command's CanExecute.
            /// </summary>
            public bool CanExecute(object parameter)
            {
                return true;
            }

            public event EventHandler CanExecuteChanged;

            public void Execute(object parameter)
            {
                // A fresh action is created for each run and receives the raw parameter, either a
                // tree node or a maestro model.
                ResetMaestroCriticalErrorAction resetMaestroCriticalErroActtion = new ResetMaestroCriticalErrorAction();
                resetMaestroCriticalErroActtion.Execute(parameter);
            }

        }  
    }
}
