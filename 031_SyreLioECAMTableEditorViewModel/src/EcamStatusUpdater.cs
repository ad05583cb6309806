/*
 * Keeps the ECAM-active flags of the editor's tables in step with the connected device by polling
 * it on a background thread. Three triggers start or resume the thread and pause it: the tool's
 * visibility changing, the selected target changing, and connect or disconnect events for that
 * target from the messenger. Each work step takes one of two paths. A Maestro target is queried
 * for cam status through the slave axis of every table. Any other target is treated as a
 * single-axis drive, asked with "RM", and the reply decides the flag of the selected table only.
 */
using SyreLio.Communication.GMAS;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.Base.Threading;
using SyreLio.ECAMTableEditor.ViewModel.Properties;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using System;
using System.Windows.Forms;
using Common.Logging;

namespace SyreLio.ECAMTableEditor.ViewModel
{
    /// <summary>
    /// The poll runs inside the base thread's work step and is driven by Start, Resume and Pause
    /// from the event handlers below.
    /// </summary>
    public class EcamStatusUpdater : ThreadBase
    {
        private ECAMTableEditorViewModel _toolModel;
        private readonly static ILog log = LogManager.GetLogger(typeof(EcamStatusUpdater));
        /// <summary>
        /// Passed to the base thread as its Timeout in the constructor.
        /// </summary>
        private readonly int TIMEOUT = 3000;

        /// <summary>
        /// The messenger handler is subscribed with the BackgroundThread option, so connect and
        /// disconnect events are handled off the publishing thread.
        /// </summary>
        public EcamStatusUpdater(TargetModel selectedTarget, ECAMTableEditorViewModel toolModel)
            : base()
        {
            //this can be used only if it is not blocking. if we are going to use the message bus to communicate between modules then
            //we should make it async to the target model and ecam editor model
            Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(target_CommunicationEvent, Microsoft.Practices.Prism.Events.ThreadOption.BackgroundThread);
            Timeout = this.TIMEOUT;
            Name = Resources.ECAMStatusUpdaterName;
            // Set through the property so the view model's target and visibility events get
            // hooked.
            this.toolModel = toolModel;
        }

        /// <summary>
        /// Setting a new view model unhooks the old one's handlers first, so only the current view
        /// model can start or pause polling.
        /// </summary>
        private ECAMTableEditorViewModel toolModel
        {
            get
            {
                return this._toolModel;
            }
            set
            {
                if (this._toolModel != null)
                {
                    this._toolModel.SelectedTargetChanged -= new TargetSelectionChangeHandler(_toolModel_SelectedTargetChanged);
                    this._toolModel.VisibleChanged -= _toolModel_VisibleChanged;
                }
                this._toolModel = value;
                if (this._toolModel != null)
                {
                    this._toolModel.SelectedTargetChanged += new TargetSelectionChangeHandler(_toolModel_SelectedTargetChanged);
                    this._toolModel.VisibleChanged += _toolModel_VisibleChanged;
                }
            }
        }

        private void _toolModel_VisibleChanged(object sender, EventArgs e)
        {
            if (toolModel.Visible)
            {
                if (toolModel != null &&
                    toolModel.SelectedTarget != null &&
                    toolModel.SelectedTarget.Connected)
                {
                    StartOrResume();
                }
            }
            else if (IsRunning)//tool became unvisible
            {
                // Pause is called only while the thread runs; a thread that was never started is
                // left alone.
                Pause();
            }
        }

        private void _toolModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            if (eventArgs.NewTarget != null && eventArgs.NewTarget.Connected)
            {
                StartOrResume();
            }
            else if (IsRunning)
            {
                Pause();
            }
        }

        private void target_CommunicationEvent(CommunicationEventData data)
        {
            // Only events for the currently selected target count, and only while the tool is
            // visible, so a hidden editor is not restarted by a reconnect.
            if (toolModel != null && data.TargetModel != null && data.TargetModel == toolModel.SelectedTarget && toolModel.Visible)
            {
                if (data.CommunicationEventType == SyreLio.Communication.Base.CommunicationEventType.Connect)
                {
                    StartOrResume();
                }
                else if (data.CommunicationEventType == SyreLio.Communication.Base.CommunicationEventType.Disconnect && IsRunning)
                {
                    Pause();
                }
            }
        }

        /// <summary>
        /// The first trigger starts the thread; later triggers resume it after a pause.
        /// </summary>
        private void StartOrResume()
        {
            if (!IsRunning)
            {
                Start();
            }
            else
            {
                Resume();
            }
        }

        protected override void ActuallyDoWork()
        {
            if (toolModel.SelectedTarget != null && toolModel.SelectedTarget.Connected)
            {
                if (toolModel.SelectedTarget.IsMaestro())
                {
                    ReadGmasStatus();
                    return;
                }
                //drive
                SingleAxisTargetModel targetDevice = toolModel.SelectedTarget as SingleAxisTargetModel;
                // While the drive has a data load in progress, the status query is skipped for
                // this cycle.
                if (!targetDevice.DataLoadOn)
                {
                    ReadDriveStatus();
                }
            }
        }

        private void ReadGmasStatus()
        {
            if (toolModel.Model == null || toolModel.Model.CurrentSheetModel == null)
            {
                return;
            }
            // Each table is checked on its own; tables without GMAS settings or without a network
            // slave axis are skipped.
            foreach (var table in toolModel.Model.CurrentSheetModel.Tables)
            {
                var commonElement = table.Settings as SyreLio.ECAMTableEditor.Model.TableSettings.GMASECAMTableSettings;
                if (commonElement == null)
                {
                    continue;
                }
                GMASNetworkTargetModel maestro = commonElement.SlaveAxis as GMASNetworkTargetModel;
                if (maestro == null || maestro.Axis == null)
                {
                    continue;
                }
                try
                {
                    uint abPos;
                    uint masterPos;
                    uint tablePos;
                    uint tableNumber;
                    // CamStatus fills four unsigned values; only tableNumber is used, to tell
                    // whether this table is the one running.
                    short error = maestro.Axis.CamStatus(out abPos, out masterPos, out tablePos, out tableNumber);
                    // A nonzero error marks the table inactive before moving on to the next table.
                    if (error != 0)
                    {
                        if (table.IsECAMActive)
                        {
                            table.IsECAMActive = false;
                        }
                        continue;
                    }
                    // A matching handler sets the flag; a different table number leaves the flag
                    // as it was.
                    if (tableNumber == commonElement.LastTableHandler)
                    {
                        if (!table.IsECAMActive)
                        {
                            table.IsECAMActive = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception is logged and the loop goes on to the next table.
                    log.Error(ex);
                }
            }
        }

        private void ReadDriveStatus()
        {
            SingleAxisTargetModel driveTarget = toolModel.SelectedTarget as SingleAxisTargetModel;
            if (driveTarget == null)
            {
                return;
            }

            try
            {
                string result;
                string axisStatus;
                // The bool result gates the update, so a failed query leaves the flags unchanged.
                if (driveTarget.SendCommandCheckErr("RM", out result, out axisStatus, 2000))
                {
                    if (toolModel.Model.CurrentSheetModel != null)
                    {
                        //ECAM active
                        if (result.Contains("1"))
                        {
                            // The flag is written only when it differs from the reply.
                            if (!toolModel.Model.CurrentSheetModel.SelectedTable.IsECAMActive)
                            {
                                toolModel.Model.CurrentSheetModel.SelectedTable.IsECAMActive = true;
                            }
                        }
                        else
                        {
                            if (toolModel.Model.CurrentSheetModel.SelectedTable.IsECAMActive)
                            {
                                toolModel.Model.CurrentSheetModel.SelectedTable.IsECAMActive = false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }
    }
}
