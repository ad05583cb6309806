/*
 * View model for the motion-limits modulus page. It holds a bound list of modulo choices, each
 * pairing an enum value with display text, starting with NoModulo and ModuloGMASOnly.
 * UpdateModuloGMASDriveSupport rebuilds the list, adding ModuloGMASAndDrive when support is
 * reported, and resets the model's selection to NoModulo. Parameter changes from the page model go
 * to SafelyUpdateParamByFullName. CmdObtainFromDrive is always enabled and runs
 * "ModuloObtainFromDriveCommand" with this page as its parameter.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Controller.Command;
using SyreLio.GmasConfigurator.ViewModel.Model;
using SyreLio.GmasConfigurator.ViewModel.Properties;
using GalaSoft.MvvmLight.Command;
using System.Collections.ObjectModel;

namespace SyreLio.GmasConfigurator.ViewModel
{
    public class MotionLimitsModulusPageVM : GmasConfiguratorPageVM
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(MotionLimitsModulusPageVM));

        #region public members
        private ObservableCollection<KeyValuePair<ModulooptionsEnum, string>> _modulooptions;
        /// <summary>
        /// The setter raises PropertyChanged only for a new collection instance, so replacing the
        /// list refreshes bindings in one notification.
        /// </summary>
        public ObservableCollection<KeyValuePair<ModulooptionsEnum, string>> Modulooptions
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _modulooptions; }
            set
            {
                if (_modulooptions != value)
                {
                    _modulooptions = value;
                    RaisePropertyChanged("Modulooptions");
                }
            }
        }
        #endregion
        
        #region Construction & Disptach
        public MotionLimitsModulusPageVM()
        {
            ID = GmasConfiguratorPageModelID.MotionLimitsModulus;
            Modulooptions = new ObservableCollection<KeyValuePair<ModulooptionsEnum, string>>();
            Modulooptions.Add(new KeyValuePair<ModulooptionsEnum, string>(ModulooptionsEnum.NoModulo, Resources.No_Modulo__Using_Position_Limits));
            Modulooptions.Add(new KeyValuePair<ModulooptionsEnum, string>(ModulooptionsEnum.ModuloGMASOnly, Resources.Modulo));
            // Matches the two-entry list built above, so a later call with false returns early.
            _moduloGMASDriveSupport = false;
            InitCommands();
        }

        #endregion

        #region Register model events

        protected override void RegisterModelEvents()
        {
            _model.ParameterChanged += new GmasConfiguratorPageModel.ParameterChangedEventHandler(Model_ParameterChanged);
        }

        protected override void UnRegisterModelEvents()
        {
            _model.ParameterChanged -= new GmasConfiguratorPageModel.ParameterChangedEventHandler(Model_ParameterChanged);
        }

        void Model_ParameterChanged(string changedParamName, object value)
        {
            SafelyUpdateParamByFullName(changedParamName, value);
        }

        /// <summary>
        /// Returns early when the flag is unchanged, so repeated calls keep the user's selection.
        /// On a change, it builds a new two- or three-entry list. Example: false to true gives
        /// three entries; true back to false removes ModuloGMASAndDrive. In both directions the
        /// model's selection resets to NoModulo, but only when Model is a
        /// MotionLimitsModulusPageModel.
        /// </summary>
        public void UpdateModuloGMASDriveSupport(bool moduloGMASDriveSupport)
        {
            if (_moduloGMASDriveSupport == moduloGMASDriveSupport)
                return;

            Modulooptions = new ObservableCollection<KeyValuePair<ModulooptionsEnum, string>>();
            Modulooptions.Add(new KeyValuePair<ModulooptionsEnum, string>(ModulooptionsEnum.NoModulo, Resources.No_Modulo__Using_Position_Limits));
            Modulooptions.Add(new KeyValuePair<ModulooptionsEnum, string>(ModulooptionsEnum.ModuloGMASOnly, Resources.Modulo));
            if (moduloGMASDriveSupport)
                Modulooptions.Add(new KeyValuePair<ModulooptionsEnum, string>(ModulooptionsEnum.ModuloGMASAndDrive, Resources.Modulo_GMAS_and_Drive));
            _moduloGMASDriveSupport = moduloGMASDriveSupport;
            MotionLimitsModulusPageModel movedPageModel = Model as MotionLimitsModulusPageModel;
            if (movedPageModel != null)
                movedPageModel.ModuloOptionsUnitsIndex = ModulooptionsEnum.NoModulo;

        }

        #endregion

        #region Commands

        #region Commands properties
        /// <summary>
        /// Drive-support flag last applied to Modulooptions; it is compared against the incoming
        /// value in UpdateModuloGMASDriveSupport.
        /// </summary>
        private bool _moduloGMASDriveSupport;
        
        public RelayCommand CmdObtainFromDrive { get; set; }

        #endregion

        #region Commands init

        private void InitCommands()
        {
            CmdObtainFromDrive = new RelayCommand(OncmdObtainFromDrive, CancmdObtainFromDrive);
            UpdateComandsState();
        }

        #endregion


        #region Commands Functions

        private void UpdateComandsState()
        {
            CmdObtainFromDrive.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// A missing repository command is skipped silently; enablement is re-evaluated afterwards.
        /// </summary>
        private void OncmdObtainFromDrive()
        {
            ICommand command = CommandRepository.Instance.GetCommand("ModuloObtainFromDriveCommand");
            if (command != null)
                command.Execute(this);

            CmdObtainFromDrive.RaiseCanExecuteChanged();

        }

        /// <summary>
        /// Never disabled.
        /// </summary>
        private bool CancmdObtainFromDrive()
        {
            return true;
        }

        #endregion

        #endregion


    }
}
