/*
 * Saves the Modbus configuration of each controller marked as edited, as indented XAML, with one
 * file per controller folder under the workspace directory. Execute expects the
 * ModbusConfigurationToolModel as its parameter and does nothing for any other value. A controller
 * whose folder does not exist is skipped. A controller whose write throws is logged, and the loop
 * goes on to the next one.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Xaml;
using System.Xml;
using Common.Logging;
using SyreLio.Main.Model;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.ModbusConfiguration;

namespace SyreLio.Tools.Command.ModbusConfiguration
{
    public class SaveCommand : ICommand
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SaveCommand));
        #region Implementation of ICommand

        /// <summary>
        /// Always enabled, and CanExecuteChanged is never raised, so the button never greys out.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;


        public void Execute(object parameter)
        {
            ModbusConfigurationToolModel toolModel = parameter as ModbusConfigurationToolModel;
            if (toolModel != null)
            {
                Mouse.OverrideCursor = Cursors.Wait;

                 // The parts are joined by plain string concatenation rather than Path.Combine, so
                 // any separator after the workspace directory must come from TargetFolder, the
                 // target name or ModbusFileName.
                 string path = Path.GetDirectoryName(MainModel.Instance.Workspace.Path) + ModbusConfigurationToolModel.TargetFolder;

                foreach (ModbusConfigurationGmasModel gmasModel in toolModel.GmasModels.Values)
                {
                    if (gmasModel.Edited)
                    {
                        string gmasPath = path + gmasModel.Target.Name;
                        if (Directory.Exists(gmasPath))
                        {
                            try
                            {
                                var settings = new XmlWriterSettings();
                                settings.Indent = true;
                                settings.IndentChars = " ";
                                settings.NewLineOnAttributes = false;
                                // With CloseOutput set, disposing the XmlWriter also closes the
                                // file stream.
                                settings.CloseOutput = true;

                                string fileName = gmasPath + ModbusConfigurationToolModel.ModbusFileName;
                                // FileMode.Create replaces any existing file, and
                                // FileShare.ReadWrite lets other readers keep the file open during
                                // the write.
                                using (var outputStreamFileStream = File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                                {
                                    using (var writer = XmlWriter.Create(outputStreamFileStream, settings))
                                    {
                                        // Serializes the whole controller model object graph as
                                        // XAML.
                                        XamlServices.Save(writer, gmasModel);
                                    }
                                }
                                // Cleared only once the file is written, so a controller whose
                                // folder was missing or whose save threw is written again by the
                                // next save.
                                gmasModel.Edited = false;
                            }
                            catch(Exception ex)
                            {
                                // Logs the controller name first, then the full exception text.
                                log.Error("Failed to save data for Gmas " + gmasModel.Target.Name);
                                log.Error(ex.ToString());
                            }
                            
                        }
                    }
                }
                
                Mouse.OverrideCursor = null;
            }
        }
        #endregion
    }
}
