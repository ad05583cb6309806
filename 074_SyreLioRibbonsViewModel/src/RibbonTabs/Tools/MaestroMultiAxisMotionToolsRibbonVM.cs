/*
 * Keeps a multi-axis motion ribbon panel in step with its tool model and lets the user add axis
 * columns. Setting ToolModel unhooks the previous model and hooks the new one. It then hands the
 * model to the target selector and to the GmasAxesMotion child view model, whose text boxes and
 * reset-order button state this class writes. Model events for the column count, the start axis,
 * the default setup flag and the selected target are turned into updates on GmasAxesMotion. Most
 * of these updates are marshalled onto the UI dispatcher. GmasAxesMotion must exist before
 * ToolModel is set, because the setter and the registration code both write to it.
 */
using GalaSoft.MvvmLight.Command;
using System.ComponentModel;

using SyreLio.Ribbons.Core.ViewModel;

using SyreLio.Tools.Model;
using SyreLio.Settings.Model;
using SyreLio.Workspace.Model;
using System.Windows;
using SyreLio.Core.Model;
using SyreLio.Target.Model;
using SyreLio.Tools.Model.MultiAxesMotion;
using SyreLio.Ribbons.ViewModel.Properties;


namespace SyreLio.Ribbons.ViewModel.RibbonTabs.Tools
{
    public class MaestroMultiAxisMotionToolsRibbonVM : DynamicToolVM
    {
        #region Fields

        /// <summary>
        /// Child view model bound by the panel; replaced only through GmasAxesMotion so the change
        /// is announced.
        /// </summary>
        private MaestroMultiAxesMotionBaseRibbonViewModel _gmasAxsMotion;
        /// <summary>
        /// Current model; it is null when ToolModel was given a value that is not a
        /// GmasMultiAxesBaseToolModel.
        /// </summary>
        private GmasMultiAxesBaseToolModel _toolModel;
        #endregion Fields

        #region Properties

        #region Commands

        public RelayCommand AddColumnCommand { get; set; }

        #endregion Commands


        /// <summary>
        /// Shows the target selection panel only while the tool is floating.
        /// </summary>
        protected override void OnIsInFloatingSet()
        {
            ShowTargetPanel = IsInFloating;
        }

        public MaestroMultiAxesMotionBaseRibbonViewModel GmasAxesMotion
        {
            get { return _gmasAxsMotion; }
            set
            {
                _gmasAxsMotion = value;
                OnPropertyChanged("GmasAxesMotion");
            }
        }


        #endregion Properties

        #region Ctor

        /// <summary>
        /// Creates the child view model here, ahead of any ToolModel assignment, because the
        /// ToolModel setter dereferences GmasAxesMotion.
        /// </summary>
        public MaestroMultiAxisMotionToolsRibbonVM()
        {
            AddColumnCommand = new RelayCommand(AddColumnExec);

            ShowTargetPanel = IsInFloating;
            GmasAxesMotion = new MaestroMultiAxesMotionBaseRibbonViewModel();
            // Reset order is offered only when a model with a selected target is already known;
            // otherwise the button starts disabled.
            if (_toolModel != null && _toolModel.SelectedTarget != null)
            {
                GmasAxesMotion.ResetOrderIsEnabled = true;
            }
            else { GmasAxesMotion.ResetOrderIsEnabled = false; }

        }

        #endregion Ctor

        #region Private Methods

        #region Command execution methods

        /// <summary>
        /// Adds one axis column unless the model is not a MultiAxesMotionBaseToolModel or the count
        /// equals the configured maximum. For example, with a maximum of 8, a count of 7 adds a
        /// tool and becomes 8, and a further click reports the error and adds nothing.
        /// </summary>
        private void AddColumnExec()
        {
            var multiAxesBaseModel = ToolModel as MultiAxesMotionBaseToolModel;
            if (multiAxesBaseModel == null)
                return;

            GeneralSettings generalSettings = EASApplicationContext.Instance.DefaultSettingsModel.GeneralSettings;

            if (multiAxesBaseModel.CurrentNumOfColumns == generalSettings.MultiAxisMaxNumOfColumns)
            {
                EASApplicationContext.Instance.StatusModel.Error(Properties.Resources.MaxNumOfAxesError);
                return;
            }

            // The axis tool is added before the counter is incremented, so the count follows the
            // tools actually added.
            multiAxesBaseModel.AddAxisMotionTool(null, true);
            multiAxesBaseModel.CurrentNumOfColumns++;
        }

        #endregion Command execution methods

        /// <summary>
        /// Detaches this view model from the current model so that a replaced model no longer
        /// drives this panel.
        /// </summary>
        private void UnregisterToolModelEvents()
        {
            if (_toolModel != null)
            {
                _toolModel.PropertyChanged -= GmasMultiAxisMotionToolsPanel_PropertyChanged;
                _toolModel.SelectedTargetChanged -= GmasMultiAxisMotionToolsPanel_SelectedTargetChanged;
            }
        }


        /// <summary>
        /// Subscribes to the model and immediately syncs the reset button and start-axis text,
        /// since no event fires for the model's existing state.
        /// </summary>
        private void RegisterToolModelEvents()
        {
            if (_toolModel != null)
            {
                _toolModel.PropertyChanged += GmasMultiAxisMotionToolsPanel_PropertyChanged;
                _toolModel.SelectedTargetChanged += GmasMultiAxisMotionToolsPanel_SelectedTargetChanged;

                if (_toolModel.SelectedTarget == null)
                {
                    GmasAxesMotion.ResetOrderIsEnabled = false;
                }
                else
                {
                    // With a target selected, reset order is enabled only while the model is not
                    // already in its default setup.
                    GmasAxesMotion.ResetOrderIsEnabled = !(ToolModel as GmasMultiAxesMotionToolModel).IsAsDefaultSetUp;
                }
 
                Set_startFromAxisText(ToolModel as GmasMultiAxesMotionToolModel);
            }
        }
        /// <summary>
        /// Re-evaluates the reset button when the target changes, using the same rule as at
        /// registration.
        /// </summary>
        void GmasMultiAxisMotionToolsPanel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            if (((GmasMultiAxesBaseToolModel)sender).SelectedTarget == null)
            {
                GmasAxesMotion.ResetOrderIsEnabled = false;
            }
            else
            {
                GmasAxesMotion.ResetOrderIsEnabled = !(ToolModel as GmasMultiAxesMotionToolModel).IsAsDefaultSetUp;
            }
        }

        /// <summary>
        /// Routes model property changes by name to the matching UI update; other property names
        /// are ignored.
        /// </summary>
        private void GmasMultiAxisMotionToolsPanel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "CurrentNumOfColumns":
                    Set_txtNumOfAxesText((GmasMultiAxesBaseToolModel)sender);
                    break;
                case "StartFromAxis":
                    Set_startFromAxisText((GmasMultiAxesBaseToolModel)sender);
                    break;
                case "IsAsDefaultSetUp":
                    Set_defaultAxesButtonEnable(sender as GmasMultiAxesMotionToolModel);
                    break;
            }
        }
        /// <summary>
        /// Uses a synchronous dispatcher Invoke so that bound properties are written on the UI
        /// thread, whichever thread raised the model event.
        /// </summary>
        private void Set_defaultAxesButtonEnable(GmasMultiAxesMotionToolModel toolModel)
        {
            System.Windows.Application.Current.Dispatcher.Invoke((System.Action)delegate
            {

                GmasAxesMotion.ResetOrderIsEnabled = !toolModel.IsAsDefaultSetUp;
            });
        }

        private void Set_txtNumOfAxesText(GmasMultiAxesBaseToolModel toolModel)
        {
            System.Windows.Application.Current.Dispatcher.Invoke((System.Action)delegate
            {
                GmasAxesMotion.AxisTextBoxText = toolModel.CurrentNumOfColumns.ToString();
            });
        }

        private void Set_startFromAxisText(GmasMultiAxesBaseToolModel toolModel)
        {
            System.Windows.Application.Current.Dispatcher.Invoke((System.Action)delegate
            {
                GmasAxesMotion.StartAxisTextBoxText = toolModel.StartFromAxis.ToString();
            });
        }

        /// <summary>
        /// Writes the text directly, without the dispatcher, so it must be called on the UI thread.
        /// </summary>
        private void SetDefaultNumOfColumnsEvent()
        {
            GmasAxesMotion.AxisTextBoxText = (ToolModel as GmasMultiAxesMotionToolModel).CurrentNumOfColumns.ToString();
        }
        private void TerminalToolsPanel_Name_Changed(object sender, System.EventArgs e)
        {
            SetDefaultNumOfColumnsEvent();
        }

        #endregion Private Methods

        #region DynamicToolRibbonVM Implemented abstract methods




        #region DynamicToolVM members

        /// <summary>
        /// The old model is unhooked before the field is replaced, so that its events stop updating
        /// this panel. A value of the wrong type leaves _toolModel null, which is then also passed
        /// to TargetSelection and GmasAxesMotion.
        /// </summary>
        public override IToolModel ToolModel
        {
            get { return _toolModel; }
            set
            {
                //Unregister events from old model:
                if (ToolModel != null) UnregisterToolModelEvents();

                _toolModel = value as GmasMultiAxesBaseToolModel;
                if (_toolModel != null)
                {
                    //Register to tool model events:
                    RegisterToolModelEvents();
                }

                //Set Target selection:
                if (TargetSelection != null)
                    TargetSelection.ToolModel = _toolModel;

                GmasAxesMotion.ToolModel = _toolModel;

            }
        }

        #endregion
        /// <summary>
        /// Constant key used to look up this tab's help topic.
        /// </summary>
        public override string HelpKey
        {
            get
            {
                return "EASII_Infrastructure_Ribbon_MultiAxesMotionTab";
            }
        }

        #endregion

    }
}
