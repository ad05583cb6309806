/*
 * Command type derived from EtherCATConfigCommand that reports itself as always executable. Its
 * Execute body is empty. It overrides the base class's progress handler with one that ignores
 * every progress report.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Common.Logging;

namespace SyreLio.EtherCATConfig.Command
{
    public class ReloadConfigCommand : EtherCATConfigCommand , ICommand
    {
        #region Fields

        private static readonly ILog Log = LogManager.GetLogger(typeof(ReloadConfigCommand));

        #endregion
        #region ICommand Members

        
        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;


        public void Execute(object parameter)
        {
        }

        #region ICommand Members

        /// <summary>
        /// Overrides the base handler, so progress reports reaching this command are not acted on.
        /// </summary>
        protected override void WorkerProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }
        #endregion

        #endregion
        #endregion
    }
}
