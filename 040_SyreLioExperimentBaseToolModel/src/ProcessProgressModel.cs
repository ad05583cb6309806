using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace SyreLio.ExperimentBaseTool.Model
{
    /// <summary>
    /// Модель процесса с прогрессом выполнения, которая может быть использована в управлении через привязку данных
    /// </summary>
    public class ProcessProgressModel : INotifyPropertyChanged
    {
        #region Properties

        private double _progressAllTime;

        /// <summary>
        /// Время, за которое процесс будет завершен в миллисекундах (при прогрессе 100%).
        /// </summary>
        public double ProgressAllTime
        {
            get { return _progressAllTime; }
            // Infinity stands for an unknown total. Remaining time keeps its last value because
            // TimeSpan.FromMilliseconds throws on infinity. The percentage becomes past/∞ = 0,
            // which never lowers it.
            set
            {
                _progressAllTime = value;
                if (!Double.IsInfinity(value))
                {
                    // For example, a total of 2000 ms with 500 ms past gives 1500 ms remaining.
                    // Nothing clamps the result, so a past time beyond the total gives a negative
                    // span.
                    ProgressRemainingTime = TimeSpan.FromMilliseconds(value - ProgressPastTime);
                }
                RefreshProgressPercents();
                OnPropertyChanged("ProgressAllTime");
            }
        }

        private double _progressPastTime;

        /// <summary>
        /// Прошедшее время в миллисекундах.
        /// </summary>
        public double ProgressPastTime
        {
            get { return _progressPastTime; }
            set
            {
                _progressPastTime = value;
                if (!Double.IsInfinity(ProgressAllTime))
                {
                    // Remaining time is recomputed from the current total only when that total is
                    // finite, for the same reason as in ProgressAllTime.
                    ProgressRemainingTime = TimeSpan.FromMilliseconds(ProgressAllTime - value);
                }
                ProgressElapsedTime = TimeSpan.FromMilliseconds(value);
                RefreshProgressPercents();
                OnPropertyChanged("ProgressPastTime");
            }
        }

        private TimeSpan _progressElapsedTime;

        /// <summary>
        /// Время, прошедшее с начала процесса.
        /// </summary>
        public TimeSpan ProgressElapsedTime
        {
            get { return _progressElapsedTime; }
            private set
            {
                _progressElapsedTime = value;
                OnPropertyChanged("ProgressElapsedTime");
            }
        }

        private TimeSpan _progressRemainingTime;

        /// <summary>
        /// Примерное остаточное время до конца процесса.
        /// </summary>
        public TimeSpan ProgressRemainingTime
        {
            get { return _progressRemainingTime; }
            private set
            {
                _progressRemainingTime = value;
                OnPropertyChanged("ProgressRemainingTime");
            }
        }

        private double _progressPercents;

        /// <summary>
        /// Прогресс выполнения процесса в процентах (от 0 до 100). Прогресс обновляется прогрессивно, т.е. обнулить прогресс нельзя, только сбросив его. 
        /// </summary>
        public double ProgressPercents
        {
            get { return _progressPercents; }
            // The value only rises. Smaller values and NaN are dropped without a notification.
            // There is no upper bound, so a past time beyond the total reports more than 100.
            private set
            {
                if (value > _progressPercents)
                {
                    _progressPercents = value;
                    OnPropertyChanged("ProgressPercents");
                }
            }
        }

        private string _status;

        /// <summary>
        /// Текстовое описание процесса.
        /// </summary>
        public string Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged("Status");
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Модель для управления процессом с прогрессом выполнения.
        /// </summary>
        public ProcessProgressModel()
        {
        }

        /// <summary>
        /// Модель для управления процессом с прогрессом выполнения.
        /// </summary>
        public ProcessProgressModel(string status) : this()
        {
            Status = status;
        }

        #endregion

        #region Methods
        /// <summary>
        /// Сбросит прогресс в ноль.
        /// </summary>
        public void Reset()
        {
            // The field is written directly because the setter would ignore a decrease. Zeroing it
            // first lets the following setters start from 0.
            _progressPercents = 0;
            OnPropertyChanged("ProgressPercents");
            // Past time goes to zero while the old total still stands, so the recomputed
            // percentage is 0. The total then becomes 0, and 0/0 gives NaN, which leaves the
            // percentage at 0.
            ProgressPastTime = 0;
            ProgressAllTime = 0;
        }

        private void RefreshProgressPercents()
        {
            // For example, 500 of 2000 ms gives 25.
            ProgressPercents = _progressPastTime / _progressAllTime * 100;
        }
        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// Событие возникает при изменении любого из свойств, поддерживающих INotifyPropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Событие возникает при изменении любого из свойств, поддерживающих INotifyPropertyChanged.
        /// </summary>
        /// <param name="name">Имя свойства, которое было изменено.</param>
        public void OnPropertyChanged(string name)
        {
            // The event is null when nothing is subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
