/*
 * Shows the progress bar and advances it by ten per call: the first call sets CurrentDegre to 0,
 * the next to 10, then 20, with _pos never reset.
 */
using SyreLio.Core.UI.WPF;
using SyreLio.DriveProgramming.Model;

namespace SyreLio.DriveProgramming.Command
{
    public class TestCommand : CommandImpl
    {
        private int _pos = 0;
        public override void Execute(object parameter)
        {
            DriveUPtoolModel toolModel = parameter as DriveUPtoolModel;
            toolModel.ShowProgressBar = true;
            toolModel.CurrentDegre = _pos;
            _pos += 10;

        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }
    }
}
