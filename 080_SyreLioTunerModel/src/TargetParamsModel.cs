using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using System.Collections.Generic;
using System.Globalization;

namespace SyreLio.Tuner.Model
{
    /// <summary>
    /// Model to caption of parameters;
    /// Containers, collections of parameters;
    /// Failed parameters.
    /// </summary>
    public class TargetParamsModel
    {
        #region Protected Fields

        /// <summary>
        /// Only this container gets a culture and device type in the constructor; TempParams keeps
        /// its defaults.
        /// </summary>
        private ParametersContainer _changedParams = new ParametersContainer(false);

        private ParametersContainer _tempParams = new ParametersContainer(false);

        protected Dictionary<string, string> _failedParamsNames = new Dictionary<string, string>();

        #endregion Protected Fields

        #region Private Fields

        private SingleAxisTargetModel _target;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// The target must not be null if the device type lookup dereferences it. The device type
        /// is read once here.
        /// </summary>
        public TargetParamsModel(SingleAxisTargetModel target)
        {

            _target = target;
            _changedParams.CultureInfo = CultureInfo.CurrentCulture;
            // Assigning a different Target later does not update this device type.
            _changedParams.DeviceType = PersonalityUtils.GetTargetDeviceType(target);

        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Gets or sets the target.
        /// </summary>
        /// <value>The target.</value>
        public SingleAxisTargetModel Target
        {
            get
            {
                return _target;
            }
            set
            {
                // The new target is not propagated to ChangedParams, which keeps the settings
                // taken from the constructor argument.
                _target = value;
            }
        }

        /// <summary>
        /// Gets or sets the changed params, save changed parameters in tuner
        /// </summary>
        /// <value>The changed params.</value>
        public ParametersContainer ChangedParams
        {
            get
            {
                return _changedParams;
            }
            set
            {
                // A container assigned here replaces the one that was configured with culture and
                // device type in the constructor.
                _changedParams = value;
            }
        }

        /// <summary>
        /// Gets or sets the temporary params, used for save temparary parameters changes
        /// </summary>
        /// <value>The temp params.</value>
        public ParametersContainer TempParams
        {
            get
            {
                return _tempParams;
            }
            set
            {
                _tempParams = value;
            }
        }

        /// <summary>
        /// Gets or sets the failed params names.
        /// </summary>
        /// <value>The failed params names.</value>
        public Dictionary<string, string> FailedParamsNames
        {
            get
            {
                return _failedParamsNames;
            }
            set
            {
                // The dictionary is not copied, so the caller and this model share one instance;
                // null is also accepted.
                _failedParamsNames = value;
            }
        }

        #endregion Public Properties
    }
}
