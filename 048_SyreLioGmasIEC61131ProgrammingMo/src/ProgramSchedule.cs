/*
 * Stores a program's cyclic schedule as a period and an offset (phase), raising PropertyChanged
 * when either is set. Equality is by value, so ProgramProperties can compare schedules with == and
 * !=, and CheckOffset pulls the offset back below the period.
 */
using System;
using System.ComponentModel;
using SyreLio.GmasIEC61131Programming.Model.Annotations;
using SyreLio.GmasIEC61131Programming.Model.Properties;

namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// Program scheduler class
    /// This class provides for fixed program execution
    /// </summary>
    public class ProgramSchedule : INotifyPropertyChanged
    {
        private uint _offset;
        private uint _period;
        
        /// <summary>
        /// Defaults to period 1, offset 0.
        /// </summary>
        public ProgramSchedule() : this(1, 0){}
        public ProgramSchedule(uint period, uint offset)
        {
            Period = period;
            Offset = offset;
        }

        #region Interface Properties

        [Description("The Program executing period.")]
        [DisplayName("Period")]
        public uint Period
        {
            get { return _period; }
            set
            {
                _period = value;
                OnPropertyChanged("Period");
            }
        }

        [Description("The Program executing phase.")]
        [DisplayName("Phase")]
        public uint Offset
        {
            get { return _offset; }
            set
            {
                _offset = value;
                OnPropertyChanged("Offset");
            }
        }

        #endregion //Interface Properties

        #region Public Methods

        /// <summary>
        /// Check Offset to be smaller than Period.
        /// If not fix Offset.
        /// </summary>
        /// <returns> true if offset == checked value, false if fixed </returns>
        public bool CheckOffset()
        {
            // Enforces Offset < Period; e.g. period 4 with offset 6 becomes offset 3 and returns
            // false.
            if (Period > Offset) return true;

            Offset = Period - 1;
            return false;
        }

        public override string ToString()
        {
            return string.Format(Resources.ProgramSchedule_ToString, Period, Offset);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            // Exact type match, so an instance of a derived class never equals a base instance.
            if (GetType() != obj.GetType()) return false;

            var val = (ProgramSchedule) obj;

            return (Period == val.Period) && (Offset == val.Offset);
        }

        public override int GetHashCode()
        {
            // Equal schedules have equal sums, so they hash alike.
            return (int) (Period + Offset);
        }

        public static bool operator ==(ProgramSchedule objA, ProgramSchedule objB)
        {
            // The static object.Equals checks for null without calling this operator again.
            if (Equals(objA, null) && Equals(objB, null)) return true;
            if (Equals(objA, null) || Equals(objB, null)) return false;
            return (objA.Equals(objB));
        }

        public static bool operator !=(ProgramSchedule objA, ProgramSchedule objB)
        {
            return !(objA == objB);
        }

        #endregion //Public Methods

        #region INotifyPropertyChanged Interface

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // Copying the handler first keeps an unsubscribe between the check and the call from
            // leaving it null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion //INotifyPropertyChanged Interface
    }
}
