/*
 * Holds the values a motion panel edits and shows: two absolute targets, one relative distance,
 * repeat and run-held flags, a step flag and five torque command readings. Every public property
 * stores its backing field and then raises PropertyChanged with its own name, so listeners hear
 * about each set, even when the value is unchanged. Nothing is validated or clamped here; any
 * value is stored as given.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace SyreLio.Target.Model.TargetDevices
{
    public class MotionModel : INotifyPropertyChanged
    {
        //For moving by absolute position
        private double _absolutePosition1;
        private double _absolutePosition2;
        private bool _absoluteIsRepetitive;
        //For moving by relative position
        private double _relativePosition;
        private bool _relativeIsRepetitive;
        //For jogging
        private bool _joggingRunHeld = true;
        //For current values
        private float _currentTorqueCommand1;
        private float _currentTorqueCommand2;
        private float _currentTorqueCommand3;
        private float _currentTorqueCommand4;
        private float _currentTorqueCommand5;
        //For sine and step generator
        private bool _sineStepRunHeld;
        private bool _isStep;
        

        #region Public properties
        
        public double AbsolutePosition1
        {
            get { return _absolutePosition1; }
            // The string passed must match the property name exactly; renaming a property without
            // its string leaves listeners watching a name that is never raised.
            set { _absolutePosition1 = value; NotifyPropertyChanged("AbsolutePosition1"); }
        }
        public double AbsolutePosition2
        {
            get { return _absolutePosition2; }
            set { _absolutePosition2 = value; NotifyPropertyChanged("AbsolutePosition2"); }
        }
        public bool AbsoluteIsRepetitive
        {
            get { return _absoluteIsRepetitive; }
            set { _absoluteIsRepetitive = value; NotifyPropertyChanged("AbsoluteIsRepetitive"); }
        }
        public double RelativePosition
        {
            get { return _relativePosition; }
            set { _relativePosition = value; NotifyPropertyChanged("RelativePosition"); }
        }
        public bool RelativeIsRepetitive
        {
            get { return _relativeIsRepetitive; }
            set { _relativeIsRepetitive = value; NotifyPropertyChanged("RelativeIsRepetitive"); }
        }
        public bool JoggingRunHeld
        {
            get { return _joggingRunHeld; }
            set { _joggingRunHeld = value; NotifyPropertyChanged("JoggingRunHeld"); }
        }
        /// <summary>
        /// The five torque commands are separate properties rather than an array, so each one
        /// raises its own change notification and can be bound on its own.
        /// </summary>
        public float CurrentTorqueCommand1
        {
            get { return _currentTorqueCommand1; }
            set { _currentTorqueCommand1 = value; NotifyPropertyChanged("CurrentTorqueCommand1"); }
        }
        public float CurrentTorqueCommand2
        {
            get { return _currentTorqueCommand2; }
            set { _currentTorqueCommand2 = value; NotifyPropertyChanged("CurrentTorqueCommand2"); }
        }
        public float CurrentTorqueCommand3
        {
            get { return _currentTorqueCommand3; }
            set { _currentTorqueCommand3 = value; NotifyPropertyChanged("CurrentTorqueCommand3"); }
        }
        public float CurrentTorqueCommand4
        {
            get { return _currentTorqueCommand4; }
            set { _currentTorqueCommand4 = value; NotifyPropertyChanged("CurrentTorqueCommand4"); }
        }
        public float CurrentTorqueCommand5
        {
            get { return _currentTorqueCommand5; }
            set { _currentTorqueCommand5 = value; NotifyPropertyChanged("CurrentTorqueCommand5"); }
        }
        public bool SineStepRunHeld
        {
            get { return _sineStepRunHeld; }
            set { _sineStepRunHeld = value; NotifyPropertyChanged("SineStepRunHeld"); }
        }
        /// <summary>
        /// IsStep belongs with SineStepRunHeld in the generator group; setting it only stores the
        /// flag and notifies.
        /// </summary>
        public bool IsStep
        {
            get { return _isStep; }
            set { _isStep = value; NotifyPropertyChanged("IsStep"); }
        }
        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Stays null until a handler subscribes, which is why NotifyPropertyChanged checks it
        /// first.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(String name)
        {
            // If something is listening - notify it.
            if (null != PropertyChanged)
            {
                // The sender is this model, and the event args carry only the property name
                // supplied by the setter, not the old or new value.
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

    }
}
