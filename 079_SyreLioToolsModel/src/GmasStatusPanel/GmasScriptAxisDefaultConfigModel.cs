/*
 * Holds two integer defaults for a script axis, stop deceleration and jerk.
 */
using SyreLio.Core.WPF;

namespace SyreLio.Tools.Model.GmasStatusPanel
{
    public class GmasScriptAxisDefaultConfigModel : ValidationViewModelBase
    {
        private int _stopDeceleration;
        private int _Jerk;

        /// <summary>
        /// Notification is raised only when the value actually changes, so assigning the same
        /// number is silent. No range is enforced here.
        /// </summary>
        public int StopDeceleration
        {
            get { return _stopDeceleration; }
            set
            {
                if (_stopDeceleration != value)
                {
                    _stopDeceleration = value;
                    OnPropertyChanged("StopDeceleration", true);
                }
            }
        }

        public int Jerk
        {
            get { return _Jerk; }
            set
            {
                if (_Jerk != value)
                {
                    _Jerk = value;
                    OnPropertyChanged("Jerk", true);
                }
            }
        }
    }
}
