namespace SyreLio.GmasIEC61131Programming.View.Output
{
	#region AppStatisticsOutputIECCommand Class

    /// <summary>
    /// Writes the statistics of the active project's application (versions, time stamps, cycle
    /// times) into the output page; they are read from the controller, so it must be connected.
    /// </summary>
    public class AppStatisticsOutputIECCommand : BaseOutputIECCommand
    {
        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
                return;

            var project = GetProgrammingModel(parameter).ActiveProject;
            var output = GetPageOutput(parameter);
            var statistics = project.GetApplicationStatistics() + "\n" + project.GetCycleTimeStatistics();
            foreach (var line in statistics.Split('\n'))
            {
                if (!string.IsNullOrWhiteSpace(line))
                {
                    output.InnerList.InsertTextItem(line.TrimEnd());
                }
            }
        }

        public override bool CanExecute(object parameter)
        {
            var programming = GetProgrammingModel(parameter);
            if (programming == null || programming.ActiveProject == null || !programming.ActiveProject.IsProjectConnected)
                return false;

            var output = GetPageOutput(parameter);
            return output != null && output.InnerList != null;
        }
    }

	#endregion AppStatisticsOutputIECCommand Class
}
