/*
 * Holds the choices for an automated identification run: the target drive, a selected Maestro
 * target, the experiment kind, and one data model per experiment kind. Each data-model setter
 * moves the DirtyChanged subscription from the old instance to the new one. As a result, any edit
 * in the current models surfaces as a HasChanges notice through OnDirtyChanged. The sine-sweep
 * model is also watched so that its IsAdaptiveCurrent flag follows CurrentSettings. The
 * constructor builds the default models through the setters so these handlers are attached, and
 * OnBeforeExperimentRunning lets callers announce an imminent run.
 */
using System;
using System.Collections.Generic;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.A.AG;
using SyreLio.Tuner.Model.Velocity_Position;
using Common.Logging;

namespace SyreLio.AutomatedIdentification.Model
{
    public class AutomatedIdentificationExperimentSettingsModel : ExperimentSettingsModel
    {
        public event EventHandler BeforeExperimentRunningEvent;

        SingleAxisTargetModel _selectedDrive;
        public SingleAxisTargetModel SelectedDrive
        {
            get { return this._selectedDrive; }
            set
            {
                if (this._selectedDrive != value)
                {
                    this._selectedDrive = value;
                    base.OnPropertyChanged("SelectedDrive");
                }
            }
        }

        bool _motionUnderMaestro;
        public bool MotionUnderMaestro
        {
            get { return this._motionUnderMaestro; }
            set
            {
                if (this._motionUnderMaestro != value)
                {
                    // BeforeMotionUnderMaestroChanging is raised while the field still holds the
                    // old value, so listeners can act on the state before the switch.
                    base.OnPropertyChanged("BeforeMotionUnderMaestroChanging");
                    this._motionUnderMaestro = value;
                    base.OnPropertyChanged("MotionUnderMaestro");
                }
            }
        }

        MaestroTargetModel _selectedMaestro;
        public MaestroTargetModel SelectedMaestro
        {
            get { return this._selectedMaestro; }
            set
            {
                if (this._selectedMaestro != value)
                {
                    this._selectedMaestro = value;
                    base.OnPropertyChanged("SelectedMaestro");
                }
            }
        }

        ExperimentType _experimentType;
        public ExperimentType ExperimentType
        {
            get { return _experimentType; }
            set
            {
                if (_experimentType != value)
                {
                    _experimentType = value;
                    base.OnPropertyChanged("ExperimentType");
                }
            }
        }

        VelocityFastIdDataModel _fastIdData;
        public VelocityFastIdDataModel FastIdData
        {
            get { return _fastIdData; }
            set
            {
                if (this._fastIdData != value)
                {
                    // Detaching from the old model first means a replaced model no longer raises
                    // HasChanges here and is not kept alive by this subscription.
                    if (_fastIdData != null)
                        _fastIdData.DirtyChanged -= OnDirtyChanged;
                    this._fastIdData = value;
                    if (_fastIdData != null)
                        _fastIdData.DirtyChanged += OnDirtyChanged;
                    base.OnPropertyChanged("FastIdData");
                    // A new fast-ID model also raises a RecorderModel notice for listeners bound
                    // to that name.
                    base.OnPropertyChanged("RecorderModel");
                }
            }
        }

        VelocitySineSweepDataModel _sineSweepData;
        public VelocitySineSweepDataModel SineSweepData
        {
            get { return _sineSweepData; }
            set
            {
                if (this._sineSweepData != value)
                {
                    // Both handlers are detached together and attached together, so the old sweep
                    // model stops driving IsAdaptiveCurrent and HasChanges.
                    if (_sineSweepData != null)
                    {
                        _sineSweepData.PropertyChanged -= SineSweepData_PropertyChanged;
                        _sineSweepData.DirtyChanged -= OnDirtyChanged;
                    }
                    this._sineSweepData = value;
                    if (_sineSweepData != null)
                    {
                        _sineSweepData.PropertyChanged += SineSweepData_PropertyChanged;
                        _sineSweepData.DirtyChanged += OnDirtyChanged;
                    }
                    base.OnPropertyChanged("SineSweepData");
                }
            }
        }

        VelocityPositionBodeVerificationDataModel _bodeVerificationData;
        public VelocityPositionBodeVerificationDataModel BodeVerificationData
        {
            get { return _bodeVerificationData; }
            set
            {
                if (this._bodeVerificationData != value)
                {
                    if (_bodeVerificationData != null)
                    {
                        _bodeVerificationData.DirtyChanged -= OnDirtyChanged;
                    }
                    this._bodeVerificationData = value;
                    if (_bodeVerificationData != null)
                    {
                        _bodeVerificationData.DirtyChanged += OnDirtyChanged;
                    }
                    base.OnPropertyChanged("BodeVerificationData");
                }
            }
        }

        bool _motorOffBeforeExperiment;
        public bool MotorOffBeforeExperiment
        {
            get { return _motorOffBeforeExperiment; }
            set
            {
                if (_motorOffBeforeExperiment != value)
                {
                    _motorOffBeforeExperiment = value;
                    base.OnPropertyChanged("MotorOffBeforeExperiment");
                }
            }
        }

        /// <summary>
        /// Neither map is created by the constructor; both stay null until assigned.
        /// </summary>
        public Dictionary<Int32, Int32> SineSweepExperimentTimes { get; set; }
        public Dictionary<Int32, Int32> BodeVerificationExperimentTimes { get; set; }
        #region ctor
        public AutomatedIdentificationExperimentSettingsModel()
        {
            // CurrentSettings is set by the object initializer before the setter subscribes, so
            // SineSweepData_PropertyChanged does not run for this FixedCurrent value.
            SineSweepData = new VelocitySineSweepDataModel()
                            {
                                CurrentSettings = CurrentSettings.FixedCurrent
                            };

            FastIdData = new VelocityFastIdDataModel();

            // Bode verification starts in velocity loop mode.
            BodeVerificationData = new VelocityPositionBodeVerificationDataModel()
             {
                 LoopMode = Tuner.Model.Loop.Velocity
             };

            DwellTime = 500;
        }

        void SineSweepData_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "CurrentSettings":
                    // Example: changing CurrentSettings to AdaptiveCurrent sets IsAdaptiveCurrent
                    // true, and changing it to FixedCurrent sets it false; other property names
                    // are ignored.
                    SineSweepData.IsAdaptiveCurrent = (SineSweepData.CurrentSettings ==
                        CurrentSettings.AdaptiveCurrent);
                    break;
            }
        }
        #endregion

        void OnDirtyChanged()
        {
            // All three data models route here, so HasChanges listeners re-read it whenever any of
            // them changes dirty state.
            OnPropertyChanged("HasChanges");
        }

        public void OnBeforeExperimentRunning()
        {
            // With no subscribers the call does nothing.
            if (BeforeExperimentRunningEvent != null)
                BeforeExperimentRunningEvent(this, EventArgs.Empty);
        }
    }
}
