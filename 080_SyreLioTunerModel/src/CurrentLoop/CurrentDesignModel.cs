using System;

namespace SyreLio.Tuner.Model.CurrentLoop
{
    /// <summary>
    /// Holds the current-loop design targets and the progress flags of the design process.
    /// </summary>
    public class CurrentDesignModel
    {
        public event EventHandler MakeDesignDoneEvent;

        /// <summary>
        /// Public so other code can also raise the event; the DesignProcessDone setter calls it
        /// only on a false-to-true change.
        /// </summary>
        public void OnMakeDesignDone()
        {
            if (MakeDesignDoneEvent != null)
            {
                MakeDesignDoneEvent(this, EventArgs.Empty);
            }
        }

        #region ControlDesignProperties

        /// <summary>
        /// Default design targets: a bandwidth of 2500 and a phase margin of 52. The setters do not
        /// validate range or raise notifications.
        /// </summary>
        private int _bandwidth = 2500;

        public int Bandwidth
        {
            get { return _bandwidth; }
            set { _bandwidth = value; }
        }
        private int _phaseMargin = 52;

        public int PhaseMargin
        {
            get { return _phaseMargin; }
            set { _phaseMargin = value; }
        }
          #region private fields
        private bool _designProcessOK = false;
        private bool _designProcessDone = false;
        private bool _controllerVerified = false;
        #endregion

        /// <summary>
        /// Flag indicating weather the design process ran properly
        /// </summary>
        public bool DesignProcessOK
        {
            get { return _designProcessOK; }
            set { _designProcessOK = value; }
        }

        /// <summary>
        /// Flag indicating that the current loop design process is already done
        /// </summary>
        public bool DesignProcessDone
        {
            get
            {
                return _designProcessDone;
            }
            set
            {
                // The event fires only on a false-to-true transition; setting true again does
                // nothing, so it must be reset to false before another completion can be
                // signalled.
                if (_designProcessDone != value)
                {
                    _designProcessDone = value;
                    if (_designProcessDone)
                    {
                        OnMakeDesignDone();
                    }
                }
            }
        }

        /// <summary>
        /// Flag indicating that the current design process has already been 
        /// verified by implementing the controller and running it, and by running 
        /// the identification - to verify the managed code design of the controller.
        /// </summary>
        public bool ControllerVerified
        {
            get { return _controllerVerified; }
            set { _controllerVerified = value; }
        }

        #endregion

    }
}
