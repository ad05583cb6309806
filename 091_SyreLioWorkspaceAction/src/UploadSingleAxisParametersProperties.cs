/*
 * Holds the inputs and result signals of a single-axis parameter upload: an output path, per-array
 * index filters, the target, and flags and events that the uploading worker reads and raises. The
 * default target is read from the main model's selected tool when the object is constructed.
 */
using System;
using System.ComponentModel;
using SyreLio.Settings.Model.General;

namespace SyreLio.Workspace.Action
{
    using System.Collections.Generic;
    using System.IO;

    using SyreLio.Main.Model;
    using SyreLio.Target.Model;

    public class UploadSingleAxisParametersProperties
    {
        /// <summary>
        /// The file name is placed under the system temp folder; GetTempPath ends in a directory
        /// separator, so joining the two strings gives a valid path.
        /// </summary>
        private string _path = string.Format("{0}{1}",
                                             System.IO.Path.GetTempPath(),
                                             "SingleAxisParameters.xml");

        /// <summary>
        /// Keyed by parameter name; the upload action uses these entries to skip a whole array or
        /// limit its indexes.
        /// </summary>
        private Dictionary<string, ArrayFilters> _arrayFilters = new Dictionary<string, ArrayFilters>();

        /// <summary>
        /// Read when the object is constructed, so creating it needs a current activity, toolset
        /// and main tool.
        /// </summary>
        private TargetModel _targetModel = MainModel.Instance.CurrentActivity.CurrentToolset.MainTool.SelectedTarget;

        public string Path
        {
            get
            {
                return this._path;
            }

            set
            {
                this._path = value;
            }
        }

        public Dictionary<string, ArrayFilters> ArrayFilters
        {
            get
            {
                return this._arrayFilters;
            }
        }

        public TargetModel TargetModel
        {
            get
            {
                return this._targetModel;
            }

            set
            {
                this._targetModel = value;
            }
        }

        /// <summary>
        /// Set by the upload action when the target reports disconnected; its loops then stop the
        /// worker as cancelled.
        /// </summary>
        private bool stopedDueToConnectionError;

        public bool StopedDueToConnectionError
        {
            get { return stopedDueToConnectionError; }
            set
            {
                if (value != stopedDueToConnectionError)
                {
                    stopedDueToConnectionError = value;
                }
            }
        }

        private bool _uploadXMLFile;

        private string _xmlFilePath;

        public bool UploadXMLFile
        {
            get { return _uploadXMLFile; }
            set
            {
                if (value != _uploadXMLFile)
                {  
                    
                    _uploadXMLFile = value;
                }
                
            }
        }       
        public string XmlFilePath
        {
            get { return _xmlFilePath; }
            set
            {
                if (value != _xmlFilePath)
                {
                    _xmlFilePath = value;
                }
            }
        }

      
        /// <summary>
        /// Read by the upload action after each request; setting it true stops the run at the next
        /// check and leads to the Cancelled event.
        /// </summary>
        public bool Cancel
        {
            get;
            set;
        }

        public event EventHandler<System.ComponentModel.ProgressChangedEventArgs> OnProgres;

        public event EventHandler OnFinished;

        public event EventHandler Cancelled;

        /// <summary>
        /// Runs on whichever thread calls it and does nothing when no handler is attached; the same
        /// holds for the other two raise methods.
        /// </summary>
        public void RaiseProgressEvent(ProgressChangedEventArgs e)
        {
            if (OnProgres != null)
            {
                OnProgres(this, e);
            }
        }

        public void RaiseFinishEvent()
        {
            if (OnFinished != null)
            {
                OnFinished(this, EventArgs.Empty);
            }
        }

        public void RaiseCancelledEvent()
        {
            if (Cancelled != null)
            {
                Cancelled(this, EventArgs.Empty);
            }
        }        
    }
}
