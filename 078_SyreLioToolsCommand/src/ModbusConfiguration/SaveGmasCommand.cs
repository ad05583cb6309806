/*
 * Lets the user pick a file through a save dialog and writes the tool model's selected Gmas object
 * to it as XAML, showing an error panel if writing fails. Execute acts only when its parameter is
 * a ModbusConfigurationToolModel. The chosen path is stored in the model's settings as
 * LoadSavePath, which the next call uses as the dialog's initial directory. A wait cursor is shown
 * while the file is written.
 */
namespace SyreLio.Tools.Command.ModbusConfiguration
{
    using System;
    using System.Windows;
    using System.Windows.Forms;
    using System.Windows.Input;
    using System.Xaml;
    using System.Xml;

    using SyreLio.Core.UI.DynamicDialog;
    using SyreLio.Tools.Command.Properties;
    using SyreLio.Tools.Model;

    /// <summary>
    /// The SaveGmasCommand class.
    /// </summary>
    public class SaveGmasCommand : ICommand
    {
        /// <summary>
        /// The can execute changed event handler.
        /// </summary>
        private EventHandler canExecuteChanged;

        /// <summary>
        /// The can execute method.
        /// </summary>
        /// <param name="parameter">
        /// The parameter. </param>
        /// <returns>
        /// True if the command can execute. </returns>
        public bool CanExecute(object parameter)
        {
            // Always true; the parameter is checked in Execute instead.
            return true;
        }

        /// <summary>
        /// can execute changed event.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                // Lock-free add: build a combined delegate and swap it in only if no other thread
                // changed the field meanwhile; on a race CompareExchange returns the newer value
                // and the loop retries with it.
                EventHandler current = this.canExecuteChanged;
                EventHandler original;
                do
                {
                    original = current;
                    var updated = (EventHandler)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.canExecuteChanged, updated, original);
                }
                while (current != original);
            }

            remove
            {
                // Same retry loop as add, using Delegate.Remove; removing a handler that was never
                // added leaves the list as it is.
                EventHandler current = this.canExecuteChanged;
                EventHandler original;
                do
                {
                    original = current;
                    var updated = (EventHandler)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.canExecuteChanged, updated, original);
                }
                while (current != original);
            }
        }

        /// <summary>
        /// The execute method.
        /// </summary>
        /// <param name="parameter">
        /// The parameter. </param>
        public void Execute(object parameter)
        {
            // Null or any other parameter type makes the command do nothing.
            var toolModel = parameter as ModbusConfigurationToolModel;
            if (toolModel != null)
            {
                var saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = Resources.McfFiles;
                saveFileDialog.InitialDirectory = toolModel.SettingsModel.LoadSavePath;
                // Result is true only when the user confirms with OK; cancelling skips everything
                // below.
                bool? result = saveFileDialog.ShowDialog().Equals(DialogResult.OK);
                if (result == true)
                {
                    Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                    // The path is stored before writing, so it is kept even if the save fails.
                    toolModel.SettingsModel.LoadSavePath = saveFileDialog.FileName;
                    try
                    {
                        // Disposing the writer flushes and closes the file before the cursor is
                        // reset.
                        using (XmlWriter writer = XmlWriter.Create(saveFileDialog.FileName))
                        {
                            XamlServices.Save(writer, toolModel.SelectedGmas);
                        }
                    }
                    catch
                    {
                        // Every exception from creating the file or serializing ends here, with
                        // one generic error message.
                        MessagePanel.ShowErrorMessagePanel(Resources.SaveFailed, Resources.SaveFailedMessage, MessageBoxButtons.OK);
                    }

                    // Reached after success and after a caught failure alike, because the catch
                    // does not rethrow.
                    Mouse.OverrideCursor = null;
                }
            }
        }
    }
}
