using SyreLio.Settings.Model;
using SyreLio.Tools.Action;
using SyreLio.Tools.Command.Properties;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.MultiAxesMotion;
using System;
using System.Windows.Input;
using SyreLio.Controller.Action;
using SyreLio.Target.Model;
using SyreLio.Core.Model;

namespace SyreLio.Tools.Command.Drive
{
    /// <summary>
    /// Adds one axis motion column to a multi-axes motion tool, up to the column limit taken from
    /// the general settings.
    /// </summary>
    public class AddColumnCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // Get the desired multi motion tool to add an axis column to:
            MultiAxesMotionBaseToolModel toolModel = parameter as MultiAxesMotionBaseToolModel;
            if (toolModel == null)
            {
                return;
            }
            // check that we didnt reach the maximal allowed number of columns.
            GeneralSettings settingsModel = EASApplicationContext.Instance.DefaultSettingsModel.GeneralSettings;
            // At the limit an error is reported and nothing is added.
            if (toolModel.CurrentNumOfColumns == settingsModel.MultiAxisMaxNumOfColumns)
            {
                EASApplicationContext.Instance.StatusModel.Error(Resources.MaxNumOfAxesError);
                return;
            }
            // add the axis motion tool column:
            toolModel.AddAxisMotionTool((TargetModel)null, true);
            // raise new number of columns:
            ++toolModel.CurrentNumOfColumns;
        }
    }
}
