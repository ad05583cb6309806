using SyreLio.Tuner.Model;

namespace SyreLio.Tuner.ViewModel
{
    /// <summary>
    /// The last page of the tuning tree; it shows the tool's state and reads nothing of its own
    /// from the drive.
    /// </summary>
    public class SummaryPageVM : TunerBaseVM
    {
        public SummaryPageVM()
        {
            TunerPageID = TunerPageModelID.Summary;
        }

        public override void GetDriveData(UpdateSource source)
        {
        }
    }
}
