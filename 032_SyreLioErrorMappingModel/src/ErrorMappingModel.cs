/*
 * Holds the currently selected error-mapping editing, device, experiment and verification models,
 * and announces every change to them. Each setter stores the new value and raises PropertyChanged
 * with the property's name. Some setters also raise a plain EventHandler, and ExperimentModel
 * raises a typed event that carries the previous value. All setters except
 * VerificationEditingModel do nothing when the new value equals the current one.
 */
using SyreLio.Core.Base.EventsArgs;
using SyreLio.ErrorMapping.Model.Editing;
using SyreLio.ErrorMapping.Model.Experiment;
using System;
using System.ComponentModel;

namespace SyreLio.ErrorMapping.Model
{
    public class ErrorMappingModel : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// These are public delegate fields, not events, so outside code can assign them with = as
        /// well as subscribe with +=. Each one is null-checked before it is invoked.
        /// </summary>
        public EventHandler EditingModelSelectedChangedEvent;
        public EventHandler DeviceEditingModelChangedEvent;
        public EventHandler ExperimentModelSelectedChangedEvent;
        /// <summary>
        /// This is the backing delegate for ExperimentModelChangedEvent. Because it is private,
        /// only OnExperimentModelChanged raises it.
        /// </summary>
        private EventHandler<ValueChangedEventArgs<ExperimentDataModel>> ExperimentModelChanged;
        private PropertyChangedEventHandler _propertyChanged;

        private ErrorMappingEditingModel _editingModelSelected;
        private IDeviceErrorMappingEditingModel _deviceEditingModel;

        private ExperimentDataModel _experimentModel;
        private ErrorMappingEditingModel _experimentModelSelected;

        private ErrorMappingEditingModel _verificationEditingModel;
        private IDeviceErrorMappingEditingModel _deviceVerificationEditingModel;
        #endregion

        /// <summary>
        /// The explicit add and remove accessors send subscriptions to the private delegate, so
        /// outside code can attach handlers but cannot invoke them.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<ExperimentDataModel>> ExperimentModelChangedEvent
        {
            add
            {
                ExperimentModelChanged += value;
            }
            remove
            {
                ExperimentModelChanged -= value;
            }
        }

        /// <summary>
        /// Implements INotifyPropertyChanged the same way, storing handlers in _propertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }

            remove
            {
                _propertyChanged -= value;
            }
        }

        #region Properties
        public ErrorMappingEditingModel EditingModelSelected
        {
            get { return _editingModelSelected; }
            set
            {
                if (_editingModelSelected != value)
                {
                    // The outgoing GMASErrorTableModel is unregistered before the field changes,
                    // and the incoming one is registered afterwards, so registration follows the
                    // selection. Null values and other ErrorMappingEditingModel types skip both
                    // calls.
                    if ((_editingModelSelected != null) && (_editingModelSelected is GMASErrorTableModel))
                    {
                        (_editingModelSelected as GMASErrorTableModel).UnRegisterCollectionChanged();
                    }

                    _editingModelSelected = value;

                    if ((_editingModelSelected != null) && (_editingModelSelected is GMASErrorTableModel))
                    {
                        (_editingModelSelected as GMASErrorTableModel).RegisterCollectionChanged();
                    }

                    // PropertyChanged fires before EditingModelSelectedChangedEvent, so both kinds
                    // of listener see the new value already stored.
                    OnPropertyChanged("EditingModelSelected");
                    if (EditingModelSelectedChangedEvent != null)
                        EditingModelSelectedChangedEvent(this, EventArgs.Empty);
                }
            }
        }

        public IDeviceErrorMappingEditingModel DeviceEditingModel
        {
            get { return _deviceEditingModel; }
            set
            {
                if (_deviceEditingModel != value)
                {
                    _deviceEditingModel = value;
                    OnPropertyChanged("DeviceEditingModel");
                    if (DeviceEditingModelChangedEvent != null)
                        DeviceEditingModelChangedEvent(this, EventArgs.Empty);
                }
            }
        }

        public ExperimentDataModel ExperimentModel
        {
            get { return _experimentModel; }
            set
            {
                if (_experimentModel != value)
                {
                    // The previous model is captured before it is overwritten, because the event
                    // args carry only OldValue. Handlers read the new value from ExperimentModel.
                    ExperimentDataModel old = _experimentModel;
                    _experimentModel = value;
                    OnPropertyChanged("ExperimentModel");
                    OnExperimentModelChanged(old);
                }
            }
        }

        public ErrorMappingEditingModel ExperimentModelSelected
        {
            get { return _experimentModelSelected; }
            set
            {
                if (_experimentModelSelected != value)
                {
                    _experimentModelSelected = value;
                    OnPropertyChanged("ExperimentModelSelected");
                    if (ExperimentModelSelectedChangedEvent != null)
                        ExperimentModelSelectedChangedEvent(this, EventArgs.Empty);
                }
            }
        }

        public ErrorMappingEditingModel VerificationEditingModel
        {
            get { return _verificationEditingModel; }
            set
            {
                // Unlike the other setters, there is no equality check here, so assigning the same
                // model again still raises PropertyChanged.
                _verificationEditingModel = value;
                OnPropertyChanged("VerificationEditingModel");
            }
        }

        public IDeviceErrorMappingEditingModel DeviceVerificationEditingModel
        {
            get { return _deviceVerificationEditingModel; }
            set
            {
                if (_deviceVerificationEditingModel != value)
                {
                    _deviceVerificationEditingModel = value;
                    OnPropertyChanged("DeviceVerificationEditingModel");
                }
            }
        }
        #endregion


        /// <summary>
        /// The constructor assigns through the setter, so EditingModelSelected starts non-null. No
        /// handlers can be attached yet, so these notifications reach no one.
        /// </summary>
        public ErrorMappingModel()
        {
            EditingModelSelected = new ErrorMappingEditingModel();
        }


        #region Methods
        /// <summary>
        /// This is public, so callers can raise a notification for any property name. The ?.
        /// operator skips the call when there are no subscribers.
        /// </summary>
        public void OnPropertyChanged(string propertyName) => _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        private void OnExperimentModelChanged(ExperimentDataModel old)
        {
            // Only OldValue is set on the args, and nothing is raised when there are no
            // subscribers.
            ExperimentModelChanged?.Invoke(this, new ValueChangedEventArgs<ExperimentDataModel>() { OldValue = old });
        }

        #endregion

    }
}
