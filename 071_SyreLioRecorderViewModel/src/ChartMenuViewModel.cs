using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using NationalInstruments.Controls;
using SyreLio.Controller.Action;
using SyreLio.Core.UI.ContextMenus;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Action.RecorderToolAction;
using DraleLix.Common.EASComponents.Recording;
using DraleLix.Common.EASComponents;
using SyreLio.Core.Base.Threading;


namespace SyreLio.Recorder.ViewModel
{        
    /// <summary>
    /// Carries the index of a chart as event data.
    /// </summary>
    public class ChartNumberEventArgs : EventArgs
    {
        public int ChartIndex { get; private set; }
        public ChartNumberEventArgs(int chartIndex)
        {
            ChartIndex = chartIndex;
        }
    }
    /// <summary>
    /// Carries one displayed signal as event data.
    /// </summary>
    public class SignalEventArgs : EventArgs
    {
        public SignalDisplayDataEx SignalDisplayData { get; private set; }
        public SignalEventArgs(SignalDisplayDataEx signalDisplayData)
        {
            SignalDisplayData = signalDisplayData;
        }
    }
    /// <summary>
    /// Backs a chart's context menu. Every command acts on the current ChartData, and most are
    /// disabled during auto recording.
    /// </summary>
    public class ChartMenuViewModel : INotifyPropertyChanged
    {
        #region members
            private Func<bool> IsInAutoRecording;
            private ChartData chartData;
            private ObservableCollection<MenuItemText> _setCursorToPlotMenuItems;
            /// <summary>
            /// The initial label offers to hide the axis, which matches an axis that starts out
            /// visible.
            /// </summary>
            private string _hideYAxisText = Properties.Resources.CHART_MENU_HIDE_YAXIS_LABEL;
        #endregion 

        #region Public Properties
            /// <summary>
            /// Gets or sets the Hide/Show plot's YAxis text.
            /// </summary>
            /// <value>
            /// The text.
            /// </value>
            public string HideYAxisText
            {
                get
                { 
                    return _hideYAxisText; 
                }
                set
                {
                    _hideYAxisText = value;
                    NotifyPropertyChanged("HideYAxisText");
                }
            }
            /// <summary>
            /// Gets or sets the change plot color command.
            /// </summary>
            /// <value>
            /// The change plot color command.
            /// </value>
            public RelayCommand ChangePlotColorCommand { get; set; }
            /// <summary>
            /// Changes the color of the plot execute.
            /// </summary>
            private void ChangePlotColorExecute()
            {
                IActionBaseExt<ChartData> changeBackgroundAction = ActionsRepository.GetInstance().GetIAction(typeof(ChartChangeBackgroundAction)) as IActionBaseExt<ChartData>;
                // If the action is not registered or is not an IActionBaseExt<ChartData>, the cast
                // yields null and the command does nothing.
                if (changeBackgroundAction != null)
                {
                    changeBackgroundAction.Execute(ChartData);
                }
            }
            /// <summary>
            /// Gets or sets the hide y axis command.
            /// </summary>
            /// <value>
            /// The hide y axis command.
            /// </value>
            public RelayCommand HideYAxisCommand { get; set; }

            /// <summary>
            /// Hides the Y axis execute.
            /// </summary>
            private void HideYAxisExecute()
            {
                if (ChartData != null && ChartData.ChartVolatile != null)
                {
                    // hideYAxis holds the new visibility, not a request to hide. Once the axis is
                    // visible the label offers to hide it, and once hidden it offers to show it.
                    bool hideYAxis = !ChartData.ChartVolatile.IsYAxisVisible;
                    ChartData.ChartVolatile.IsYAxisVisible = hideYAxis;
                    HideYAxisText = hideYAxis ? Properties.Resources.CHART_MENU_HIDE_YAXIS_LABEL : Properties.Resources.CHART_MENU_SHOW_YAXIS_LABEL;
                }
            }

            /// <summary>
            /// Gets or sets the connect time base command.
            /// </summary>
            /// <value>
            /// The connect time base command.
            /// </value>
            public RelayCommand ConnectTimeBaseCommand { get; set; }

            /// <summary>
            /// Connects the time base execute.
            /// </summary>
            private void ConnectTimeBaseExecute()
            {
                ChartData.ChartVolatile.ConnectXYMainActor = !ChartData.ChartVolatile.ConnectXYMainActor;
            }

            /// <summary>
            /// Connects the time base can execute.
            /// </summary>
            /// <returns></returns>
            private bool ConnectTimeBaseCanExecute()
            {
                bool canExecute = false;
                // The ChartData null test comes first so the later member accesses are not reached
                // on null. The command also needs at least one real, non-virtual signal with data,
                // a shared X axis name, and no auto recording.
                if (this.ChartData != null && this.ChartData.SignalDisplayDataList.Count > 0 && this.ChartData.ChartVolatile.ExistSameXAxisName && !IsInAutoRecording())
                {
                    canExecute = this.ChartData.SignalDisplayDataList.Any(signalDisplayData => (signalDisplayData.SignalData != null && !signalDisplayData.VirtualSignal));
                }
                return canExecute;
            }

            /// <summary>
            /// Gets or sets the connect rider command.
            /// </summary>
            /// <value>
            /// The connect rider command.
            /// </value>
            public RelayCommand ConnectRiderCommand { get; set; }

            /// <summary>
            /// Connects the rider execute.
            /// </summary>
            private void ConnectRiderExecute()
            {
                ChartData.ChartVolatile.ConnectedRidersMainActor = !ChartData.ChartVolatile.ConnectedRidersMainActor;
            }

            /// <summary>
            /// Connects the rider can execute.
            /// </summary>
            /// <returns></returns>
            private bool ConnectRiderCanExecute()
            {
                bool canExecute = false;
                // Same conditions as ConnectTimeBaseCanExecute.
                if (this.ChartData != null && this.ChartData.SignalDisplayDataList.Count > 0 && this.ChartData.ChartVolatile.ExistSameXAxisName && !IsInAutoRecording())
                {
                    canExecute = this.ChartData.SignalDisplayDataList.Any(signalDisplayData => (signalDisplayData.SignalData != null && !signalDisplayData.VirtualSignal));
                }
                return canExecute;
            }

            /// <summary>
            /// Gets or sets the zoom in XY command.
            /// </summary>
            /// <value>
            /// The zoom in XY command.
            /// </value>
            public RelayCommand ZoomInXYCommand { get; set; }

            /// <summary>
            /// Zooms the in XY execute.
            /// </summary>
            private void ZoomInXYExecute()
            {
                // The XY, X and Y zoom modes are exclusive. The other two are cleared before this
                // one is toggled, so at most one flag is ever true after any of these commands.
                ChartData.ChartVolatile.HasZoomInX = false;
                ChartData.ChartVolatile.HasZoomInY = false;
                ChartData.ChartVolatile.HasZoomInXY = !ChartData.ChartVolatile.HasZoomInXY;
            }

            /// <summary>
            /// Zooms the in XY can execute.
            /// </summary>
            /// <returns></returns>
            private bool ZoomInXYCanExecute()
            {
                return !IsInAutoRecording() && IsSignalsCountGreaterThanZero();
            }

            /// <summary>
            /// Gets or sets the zoom in X command.
            /// </summary>
            /// <value>
            /// The zoom in X command.
            /// </value>
            public RelayCommand ZoomInXCommand { get; set; }

            /// <summary>
            /// Zooms the in X execute.
            /// </summary>
            private void ZoomInXExecute()
            {
                // Same exclusivity as the XY zoom: clear XY and Y, then toggle X.
                ChartData.ChartVolatile.HasZoomInXY = false;
                ChartData.ChartVolatile.HasZoomInY = false;
                ChartData.ChartVolatile.HasZoomInX = !ChartData.ChartVolatile.HasZoomInX;
            }

            /// <summary>
            /// Zooms the in X can execute.
            /// </summary>
            /// <returns></returns>
            private bool ZoomInXCanExecute()
            {
                return !IsInAutoRecording() && IsSignalsCountGreaterThanZero();
            }

            /// <summary>
            /// Gets or sets the zoom in Y command.
            /// </summary>
            /// <value>
            /// The zoom in Y command.
            /// </value>
            public RelayCommand ZoomInYCommand { get; set; }

            /// <summary>
            /// Zooms the in Y execute.
            /// </summary>
            private void ZoomInYExecute()
            {
                // Same exclusivity as the XY zoom: clear X and XY, then toggle Y.
                ChartData.ChartVolatile.HasZoomInX = false;
                ChartData.ChartVolatile.HasZoomInXY = false;
                ChartData.ChartVolatile.HasZoomInY = !ChartData.ChartVolatile.HasZoomInY;
            }

            /// <summary>
            /// Zooms the in Y can execute.
            /// </summary>
            /// <returns></returns>
            private bool ZoomInYCanExecute()
            {
                return !IsInAutoRecording() && IsSignalsCountGreaterThanZero();
            }

            /// <summary>
            /// Gets or sets the zoom to markers command.
            /// </summary>
            /// <value>
            /// The zoom to markers command.
            /// </value>
            public RelayCommand ZoomToMarkersCommand { get; set; }

            /// <summary>
            /// Zooms to markers execute.
            /// </summary>
            private void ZoomToMarkersExecute()
            {
                double leftX, rightX;
                leftX = ChartData.ChartVolatile.CursorLeft.RelativePosition.X;
                rightX = ChartData.ChartVolatile.CursorRight.RelativePosition.X;

                // The cursors may be in either order. For example, left at 0.7 and right at 0.2
                // give a rectangle that starts at 0.2 and is 0.5 wide. Only X is taken from the
                // cursors; Y and height keep ZoomRect's defaults.
                ChartData.ChartVolatile.AddToRestartZoomList(new ZoomRect(Math.Min(leftX, rightX), ZoomRect.Default_X_Y, Math.Abs(leftX - rightX), ZoomRect.Default_Width_Height, ZoomType.ZoomToCursors));

            }

            /// <summary>
            /// Zooms to markers can execute.
            /// </summary>
            /// <returns></returns>
            private bool ZoomToMarkersCanExecute()
            {
                // Enabled only while both cursors exist, so both positions can be read.
                return ChartData != null && ChartData.ChartVolatile.CursorLeft != null && ChartData.ChartVolatile.CursorRight != null;
            }

            /// <summary>
            /// Gets or sets the zoom out command.
            /// </summary>
            /// <value>
            /// The zoom out command.
            /// </value>
            public RelayCommand ZoomOutCommand { get; set; }

            /// <summary>
            /// Zooms the out execute.
            /// </summary>
            private void ZoomOutExecute()
            {
                // Drops the most recent entry, so zooms and pans are undone newest first.
                // Precondition: RestartZoomList is not empty, since RemoveAt(-1) throws
                // ArgumentOutOfRangeException.
                ChartData.ChartVolatile.RestartZoomList.RemoveAt(ChartData.ChartVolatile.RestartZoomList.Count - 1);

            }

            /// <summary>
            /// Zooms the out can execute.
            /// </summary>
            /// <returns></returns>
            private bool ZoomOutCanExecute()
            {
                // A null ChartData disables the command.
                return this.ChartData != null ? this.ChartData.ChartVolatile.ZoomOutEnabled : false;
            }

            /// <summary>
            /// Gets or sets the reset zoom command.
            /// </summary>
            /// <value>
            /// The reset zoom command.
            /// </value>
            public RelayCommand UnzoomCommand { get; set; }

            /// <summary>
            /// Resets the zoom execute.
            /// </summary>
            private void UnzoomExecute()
            {
                // Only ZoomOutEnabled is cleared. That alone disables ZoomOut, Unzoom and the
                // execution of both pan commands.
                ChartData.ChartVolatile.ZoomOutEnabled = false;
            }

            /// <summary>
            /// Resets the zoom can execute.
            /// </summary>
            /// <returns></returns>
            private bool UnzoomCanExecute()
            {
                return this.ChartData != null ? this.ChartData.ChartVolatile.ZoomOutEnabled : false;
            }

            /// <summary>
            /// Gets or sets the unzoom all command.
            /// </summary>
            /// <value>
            /// The unzoom all command.
            /// </value>
            public RelayCommand UnzoomAllCommand { get; set; }

            /// <summary>
            /// Unzooms all execute.
            /// </summary>
            private void UnzoomAllExecute()
            {
                // No state is changed here. "UnzoomAll" is sent as a property-change notification
                // on ChartVolatile, so the work is left to its listeners.
                ChartData.ChartVolatile.NotifyPropertyChanged("UnzoomAll");
            }

            /// <summary>
            /// Unzooms all can execute.
            /// </summary>
            /// <returns></returns>
            private bool UnzoomAllCanExecute()
            {
                return this.ChartData != null ? this.ChartData.ChartVolatile.UnzoomAllEnabled : false;
            }

            /// <summary>
            /// Gets or sets the move left command.
            /// </summary>
            /// <value>
            /// The move left command.
            /// </value>
            public RelayCommand MoveLeftCommand { get; set; }

            /// <summary>
            /// Moves the left execute.
            /// </summary>
            private void MoveLeftExecute()
            {
                // Panning only happens while zoomed. With ZoomOutEnabled false the command can
                // still be enabled but does nothing.
                if (ChartData.ChartVolatile.ZoomOutEnabled)
                {
                    // The negative offset shifts the view left by about a third. MoveRight uses
                    // the same size with a positive sign.
                    ChartData.ChartVolatile.AddToRestartZoomList(new ZoomRect(-0.333, ZoomRect.Default_X_Y, ZoomRect.Default_Width_Height, ZoomRect.Default_Width_Height, ZoomType.MoveLeft));
                }
            }

            /// <summary>
            /// Moves the left can execute.
            /// </summary>
            /// <returns></returns>
            private bool MoveLeftCanExecute()
            {
                if (ChartData == null)
                    return false;
                Range<double> XRange = ChartData.ChartVolatile.XRange;
                // Left is enabled only while the visible range starts after the start of the
                // persistent range. For example, with a persistent range of 0..10, a visible range
                // of 2..5 allows it and 0..3 does not.
                return XRange.Minimum > ChartData.ChartPersistent.XRange.Minimum && !IsInAutoRecording();
            }

            /// <summary>
            /// Gets or sets the move right command.
            /// </summary>
            /// <value>
            /// The move right command.
            /// </value>
            public RelayCommand MoveRightCommand { get; set; }

            /// <summary>
            /// Moves the right execute.
            /// </summary>
            private void MoveRightExecute()
            {
                if (ChartData.ChartVolatile.ZoomOutEnabled)
                {
                    ChartData.ChartVolatile.AddToRestartZoomList(new ZoomRect(0.333, ZoomRect.Default_X_Y, ZoomRect.Default_Width_Height, ZoomRect.Default_Width_Height, ZoomType.MoveRight));
                }
            }

            /// <summary>
            /// Moves the right can execute.
            /// </summary>
            /// <returns></returns>
            private bool MoveRightCanExecute()
            {
                if (ChartData == null)
                    return false;
                Range<double> XRange = ChartData.ChartVolatile.XRange;
                // Mirror of MoveLeft. With a persistent range of 0..10, a visible range of 2..5
                // allows it and 7..10 does not.
                return XRange.Maximum < ChartData.ChartPersistent.XRange.Maximum && !IsInAutoRecording();
            }

            /// <summary>
            /// Gets or sets the add marker cursor command.
            /// </summary>
            /// <value>
            /// The add marker cursor command.
            /// </value>
            public RelayCommand AddMarkerCursorCommand { get; set; }

            /// <summary>
            /// Adds the marker cursor execute.
            /// </summary>
            private void AddMarkerCursorExecute()
            {
                // Remove Rider
                if (ChartData.ChartVolatile.RiderIndex != null)
                {
                    IActionBaseExt<ChartData> removeRiderAction
                            = ActionsRepository.GetInstance().GetIAction(typeof(RemoveRiderOnActiveChartAction))
                            as IActionBaseExt<ChartData>;
                    if (removeRiderAction != null)
                    {
                        removeRiderAction.Execute(ChartData);
                    }
                }

                // HasMarkerCursor decides the direction of this toggle. The same command adds
                // cursors when there are none and removes them when there are.
                if (!ChartData.ChartVolatile.HasMarkerCursor)
                {
                    // Add Cursors
                    IActionBaseExt<Tuple<ChartData, CursorData, CursorData>> setCursorAction
                        = ActionsRepository.GetInstance().GetIAction(typeof(SetCursorOnActiveChartAction))
                            as IActionBaseExt<Tuple<ChartData, CursorData, CursorData>>;
                    if (setCursorAction != null)
                    {
                        setCursorAction.Execute(new Tuple<ChartData, CursorData, CursorData>(ChartData, null, null));
                    }
                }
                else
                {
                    // Remove Cursors
                    IActionBaseExt<ChartData> removeCursorAction
                        = ActionsRepository.GetInstance().GetIAction(typeof(RemoveCursorOnActiveChartAction))
                            as IActionBaseExt<ChartData>;
                    if (removeCursorAction != null)
                    {
                        removeCursorAction.Execute(ChartData);
                    }
                }
            }

            /// <summary>
            /// Adds the marker cursor can execute.
            /// </summary>
            /// <returns></returns>
            private bool AddMarkerCursorCanExecute()
            {
                bool canExecute = false;
                // Unlike the connect commands, a shared X axis name is not required here.
                if (this.ChartData != null && this.ChartData.SignalDisplayDataList.Count > 0 && !IsInAutoRecording())
                {
                    canExecute = this.ChartData.SignalDisplayDataList.Any(signalDisplayData => (signalDisplayData.SignalData != null && !signalDisplayData.VirtualSignal));
                }
                return canExecute;
            }

            /// <summary>
            /// Gets or sets the add marker rider command.
            /// </summary>
            /// <value>
            /// The add marker rider command.
            /// </value>
            public RelayCommand<SignalDisplayDataEx> AddMarkerRiderCommand { get; set; }

            /// <summary>
            /// Adds the marker rider execute.
            /// </summary>
            /// <param name="signalData">The signal data.</param>
            private void AddMarkerRiderExecute(SignalDisplayDataEx signalData)
            {
                //Remove Cursor
                if (ChartData.ChartVolatile.HasMarkerCursor)
                {
                    IActionBaseExt<ChartData> removeCursorAction
                        = ActionsRepository.GetInstance().GetIAction(typeof(RemoveCursorOnActiveChartAction))
                            as IActionBaseExt<ChartData>;
                    if (removeCursorAction != null)
                    {
                        removeCursorAction.Execute(ChartData);
                    }
                }

                // When signalData is null, index stays 0 but is never compared, because both later
                // checks test signalData first. IndexOf returns -1 for a signal not in the list,
                // and -1 never matches RiderIndex.
                int index = signalData != null ? ChartData.SignalDisplayDataList.IndexOf(signalData) : 0;

                // Remove Rider
                if (ChartData.ChartVolatile.RiderIndex != null
                    && (signalData == null
                        || index == ChartData.ChartVolatile.RiderIndex.Value))
                {
                    // Remove Rider action
                    IActionBaseExt<ChartData> removeRiderAction
                            = ActionsRepository.GetInstance().GetIAction(typeof(RemoveRiderOnActiveChartAction))
                            as IActionBaseExt<ChartData>;
                    if (removeRiderAction != null)
                    {
                        removeRiderAction.Execute(ChartData);
                    }
                    return;
                }
                else if (ChartData.ChartVolatile.RiderIndex == null)
                {
                    // Add Rider
                    IActionBaseExt<Tuple<ChartData, RiderData, RiderData>> setRiderAction
                        = ActionsRepository.GetInstance().GetIAction(typeof(SetRiderOnActiveChartAction))
                            as IActionBaseExt<Tuple<ChartData, RiderData, RiderData>>;
                    if (setRiderAction != null)
                    {
                        setRiderAction.Execute(new Tuple<ChartData, RiderData, RiderData>(ChartData, null, null));
                    }
                }
                // RiderIndex is read again here, so it reflects a rider added just above. The
                // rider moves to the chosen signal only when it is not already on it.
                if (signalData != null
                    && index != ChartData.ChartVolatile.RiderIndex.Value)
                {
                    ChartData.SetRiderToSignal(signalData);
                }
            }

            /// <summary>
            /// Adds the marker rider can execute.
            /// </summary>
            /// <param name="signalData">The signal data.</param>
            /// <returns></returns>
            private bool AddMarkerRiderCanExecute(SignalDisplayDataEx signalData)
            {
                bool canExecute = false;
                if (this.ChartData != null && this.ChartData.SignalDisplayDataList.Count > 0 && !IsInAutoRecording())
                {
                    canExecute = this.ChartData.SignalDisplayDataList.Any(signalDisplayData => (signalDisplayData.SignalData != null && !signalDisplayData.VirtualSignal));
                }
                return canExecute;
            }

            /// <summary>
            /// Gets or sets the change cursor color command.
            /// </summary>
            /// <value>
            /// The change cursor color command.
            /// </value>
            public RelayCommand<CursorData> ChangeCursorColorCommand { get; set; }

            /// <summary>
            /// Changes the color of the cursor execute.
            /// </summary>
            /// <param name="cursor">The cursor.</param>
            private void ChangeCursorColorExecute(CursorData cursor)
            {
                IActionBaseExt<CursorData> colorCursorAction
                    = ActionsRepository.GetInstance().GetIAction(typeof(ChangeCursorColorAction))
                        as IActionBaseExt<CursorData>;
                if (colorCursorAction != null)
                {
                    colorCursorAction.Execute(cursor);
                }
            }

            /// <summary>
            /// Gets or sets the set left cursor width command.
            /// </summary>
            /// <value>
            /// The set left cursor width command.
            /// </value>
            public RelayCommand<LineWidth> SetLeftCursorWidthCommand { get; set; }

            /// <summary>
            /// Sets the left cursor width execute.
            /// </summary>
            /// <param name="width">The width.</param>
            private void SetLeftCursorWidthExecute(LineWidth width)
            {
                ChartData.ChartVolatile.CursorLeft.LineWidth = width;
            }

            /// <summary>
            /// Gets or sets the set left cursor style command.
            /// </summary>
            /// <value>
            /// The set left cursor style command.
            /// </value>
            public RelayCommand<LineStyleGallerex> SetLeftCursorStyleCommand { get; set; }

            /// <summary>
            /// Sets the left cursor style execute.
            /// </summary>
            /// <param name="style">The style.</param>
            private void SetLeftCursorStyleExecute(LineStyleGallerex style)
            {
                ChartData.ChartVolatile.CursorLeft.LineStyle = style;
            }

            /// <summary>
            /// Gets or sets the set right cursor width command.
            /// </summary>
            /// <value>
            /// The set right cursor width command.
            /// </value>
            public RelayCommand<LineWidth> SetRightCursorWidthCommand { get; set; }
            /// <summary>
            /// Sets the right cursor width execute.
            /// </summary>
            /// <param name="width">The width.</param>
            private void SetRightCursorWidthExecute(LineWidth width)
            {
                ChartData.ChartVolatile.CursorRight.LineWidth = width;
            }
            /// <summary>
            /// Gets or sets the set right cursor style command.
            /// </summary>
            /// <value>
            /// The set right cursor style command.
            /// </value>
            public RelayCommand<LineStyleGallerex> SetRightCursorStyleCommand { get; set; }
            /// <summary>
            /// Sets the right cursor style execute.
            /// </summary>
            /// <param name="style">The style.</param>
            private void SetRightCursorStyleExecute(LineStyleGallerex style)
            {
                ChartData.ChartVolatile.CursorRight.LineStyle = style;
            }
            #endregion

        #region Public Methods
            /// <summary>
            /// isInAutoRecording must not be null, because most can-execute methods call it.
            /// </summary>
            public ChartMenuViewModel(Func<bool> isInAutoRecording)
            {
                // The collection must exist before ChartData is first set, since rebuilding the
                // menu clears it.
                SetCursorToPlotMenuItems = new ObservableCollection<MenuItemText>();
                InitCommands();
                // Stored after the commands are built. Nothing queries can-execute in between, but
                // it must be set before any binding does.
                IsInAutoRecording = isInAutoRecording;
            }

            public ChartData ChartData
            {
                get
                {
                    return chartData;
                }

                set
                {
                    // Assigning the chart already held does nothing, so the handler is never
                    // subscribed twice.
                    if (chartData != value)
                    {

                        // The handler is detached from the old chart before the swap, so changes
                        // to its signals no longer rebuild this menu.
                        UnsubscribeToChartDataEvents();
                        chartData = value;
                        // Subscribing also rebuilds the plot menu. Setting null keeps the existing
                        // menu items, since neither helper touches the menu when ChartData is
                        // null.
                        SubscribeToChartDataEvents();
                        NotifyPropertyChanged("ChartData");
                    }
                }
            }

            /// <summary>
            ///  The context menu items of set cursor to plot
            /// </summary>
            public ObservableCollection<MenuItemText> SetCursorToPlotMenuItems
            {
                get { return _setCursorToPlotMenuItems; }
                set
                {
                    _setCursorToPlotMenuItems = value;
                    NotifyPropertyChanged("SetCursorToPlotMenuItems");
                }
            }
        #endregion

        #region Private Methods

            private void InitCommands()
            {
                ChangePlotColorCommand = new RelayCommand(ChangePlotColorExecute);
                HideYAxisCommand = new RelayCommand(HideYAxisExecute);
                ConnectTimeBaseCommand = new RelayCommand(ConnectTimeBaseExecute, ConnectTimeBaseCanExecute);
                ConnectRiderCommand = new RelayCommand(ConnectRiderExecute, ConnectRiderCanExecute);
                ZoomInXYCommand = new RelayCommand(ZoomInXYExecute, ZoomInXYCanExecute);
                ZoomInXCommand = new RelayCommand(ZoomInXExecute, ZoomInXCanExecute);
                ZoomInYCommand = new RelayCommand(ZoomInYExecute, ZoomInYCanExecute);
                ZoomToMarkersCommand = new RelayCommand(ZoomToMarkersExecute, ZoomToMarkersCanExecute);
                ZoomOutCommand = new RelayCommand(ZoomOutExecute, ZoomOutCanExecute);
                UnzoomCommand = new RelayCommand(UnzoomExecute, UnzoomCanExecute);
                UnzoomAllCommand = new RelayCommand(UnzoomAllExecute, UnzoomAllCanExecute);
                MoveLeftCommand = new RelayCommand(MoveLeftExecute, MoveLeftCanExecute);
                MoveRightCommand = new RelayCommand(MoveRightExecute, MoveRightCanExecute);
                AddMarkerCursorCommand = new RelayCommand(AddMarkerCursorExecute, AddMarkerCursorCanExecute);
                AddMarkerRiderCommand = new RelayCommand<SignalDisplayDataEx>(AddMarkerRiderExecute, AddMarkerRiderCanExecute);
                ChangeCursorColorCommand = new RelayCommand<CursorData>(ChangeCursorColorExecute);
                SetLeftCursorWidthCommand = new RelayCommand<LineWidth>(SetLeftCursorWidthExecute);
                SetLeftCursorStyleCommand = new RelayCommand<LineStyleGallerex>(SetLeftCursorStyleExecute);
                SetRightCursorWidthCommand = new RelayCommand<LineWidth>(SetRightCursorWidthExecute);
                SetRightCursorStyleCommand = new RelayCommand<LineStyleGallerex>(SetRightCursorStyleExecute);
            }

            /// <summary>
            /// Unsubscribes to chart data events.
            /// </summary>
            private void UnsubscribeToChartDataEvents()
            {
                if (this.ChartData != null)
                {
                    // A new delegate built from the same target and method compares equal, so this
                    // removes the handler added on subscribe.
                    this.ChartData.SignalDisplayListChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(ChartData_SignalDisplayListChanged);
                }
            }

            /// <summary>
            /// Subscribes to chart data events.
            /// </summary>
            private void SubscribeToChartDataEvents()
            {
                if (this.ChartData != null)
                {
                    this.ChartData.SignalDisplayListChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(ChartData_SignalDisplayListChanged);
                    UpdatePlotsMenuItemsList();
                }
            }


            /// <summary>
            /// Updates the plots menu items list.
            /// </summary>
            private void UpdatePlotsMenuItemsList()
            {
                // The rebuild runs through DispatchService.Invoke, so the bound collection is
                // changed via the dispatcher.
                System.Action update = () =>
                {
                    SetCursorToPlotMenuItems.Clear();
                    // A null signal list leaves the menu empty after the Clear.
                    if (ChartData.SignalDisplayDataList != null)
                        foreach (var item in ChartData.SignalDisplayDataList)
                        {
                            // A foreach variable is fresh on each pass in C# 5, so each menu entry
                            // attaches the rider to its own signal.
                            SetCursorToPlotMenuItems.Add(new MenuItemText(item.Name, new RelayCommand(() => ChartData.SetRiderToSignal(item))));
                        }
                };

                DispatchService.Invoke(update);
            }

            /// <summary>
            /// Does the signals count greater than zero.
            /// </summary>
            /// <returns></returns>
            private bool IsSignalsCountGreaterThanZero()
            {
                if (ChartData == null || ChartData.SignalDisplayDataList == null)
                {
                    return false;
                }
                else
                {
                    // Only the first entry is checked. A list whose first signal has no SignalData
                    // counts as empty here even if later signals have data.
                    return ChartData.SignalDisplayDataList.Count > 0
                        && ChartData.SignalDisplayDataList[0].SignalData != null;
                }
            }

            #region event subscribers

            private void ChartData_SignalDisplayListChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
            {
                UpdatePlotsMenuItemsList();
            }

            #endregion
            #region events

            /// <summary>
            /// Occurs when [property changed].
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;
            #endregion

            /// <summary>
            /// Notifies the property changed.
            /// </summary>
            /// <param name="name">The name.</param>
            public void NotifyPropertyChanged(string name)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
                }
            }
            #endregion
    }
}
