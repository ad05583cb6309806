/*
 * Toggles the MotionToolFirst flag in the tool model's settings each time it is executed with a
 * GmasScriptManagerToolModel; other parameters are ignored and the command is always enabled.
 */
using System;
using System.Windows.Input;
using SyreLio.GmasScriptManager.Model;
using SyreLio.GmasScriptManager.Model.Commands;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Tools.Model;

namespace SyreLio.GmasScriptManager.Command
{
    public class SwitchLoactionCommand:ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// process the command
        /// </summary>
        /// <param name="parameter"></param>
        public void Execute(object parameter)
        {
            GmasScriptManagerToolModel toolModel = parameter as GmasScriptManagerToolModel;
            if (toolModel != null)
            {
                // This is a direct cast, so a settings model of another type throws
                // InvalidCastException, and a null one makes the next line throw
                // NullReferenceException.
                GmasScriptManagerToolSettingsModel settingsModel = (GmasScriptManagerToolSettingsModel)toolModel.SettingsModel;
                settingsModel.MotionToolFirst = !settingsModel.MotionToolFirst;
            }
        }

        public event EventHandler CanExecuteChanged;
    }
}
