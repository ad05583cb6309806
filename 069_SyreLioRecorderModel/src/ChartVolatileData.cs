/*
 * Holds the per-chart view state that a bound UI reads and writes: left and right cursors, the
 * selected rider index, zoom flags and the zoom history list, axis ranges, grid and font styling,
 * visibility and layout sizes. Every property raises PropertyChanged through
 * NotifyPropertyChanged; most skip the event when the new value equals the stored one. Some
 * setters also change other state. The three zoom flags re-derive ZoomType through SetZoomType,
 * clearing RiderIndex clears the cursors' signal display data, and clearing ExistSameXAxisName
 * turns off both connect flags. The axis ranges stay silent while a zoom is in progress.
 */
namespace SyreLio.Recorder.Model {
	using SyreLio.Main.Model;
	using DraleLix.Common.EASComponents.Recording;
	using System;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows;
	using System.Windows.Media;

	public class ChartVolatileData : INotifyPropertyChanged {
		/// <summary>
		/// This runs before any handler can subscribe, so none of these assignments raises an
		/// event. Setters given the value their field already holds return early. That covers the
		/// cursors, the three zoom flags and AutoDisplayTime, so SetZoomType does not run here and
		/// ZoomType keeps its enum default. AxisScaleJoint is set through its field, not its
		/// setter.
		/// </summary>
		public ChartVolatileData() {
			CursorLeft = null;
			CursorRight = null;
			HasMarkerCursor = false;
			RiderIndex = null;
			ShowSignalNames = true;
			ConnectedRidersMainActor = false;
			HasZoomInX = false;
			HasZoomInY = false;
			HasZoomInXY = false;
			this.axisScaleJoint = true;
			AutoDisplayTime = 0;
		}
		/// <summary>
		/// Both cursor setters compare references only. Changing a property inside the same
		/// CursorData raises nothing on this object, so listeners that need such changes must
		/// subscribe to the cursor itself.
		/// </summary>
		private CursorData _cursorLeft;

		public CursorData CursorLeft {
			get {
				return _cursorLeft;
			}
			set {
				if (_cursorLeft != value) {
					_cursorLeft = value;
					NotifyPropertyChanged("CursorLeft");
				}
			}
		}

		private CursorData _cursorRight;

		public CursorData CursorRight {
			get {
				return _cursorRight;
			}
			set {
				if (_cursorRight != value) {
					_cursorRight = value;
					NotifyPropertyChanged("CursorRight");
				}
			}
		}

		private bool _hasMarkerCursor;
		public bool HasMarkerCursor {
			get {
				return _hasMarkerCursor;
			}
			set {
				if (_hasMarkerCursor != value) {
					_hasMarkerCursor = value;
					NotifyPropertyChanged("HasMarkerCursor");
				}
			}
		}

		private int? _riderIndex = null;
		public int? RiderIndex {
			get { return _riderIndex; }
			// Reads the new value through the getter after storing it, so only a change to null
			// clears anything. For example, 2 → null clears both cursors' SignalDisplayData, while
			// 2 → 3 leaves them as they are.
			set {
				if (_riderIndex != value) {
					_riderIndex = value;
					// Clearing happens after the field is updated and before the RiderIndex event,
					// so handlers of that event already see cursors without signal display data. A
					// null cursor is skipped.
					if (this.RiderIndex == null) {
						if (CursorLeft != null) {
							((CursorLeft as RiderData)).SignalDisplayData = null;

						}
						if (CursorRight != null) {
							((CursorRight as RiderData)).SignalDisplayData = null;

						}

					}
					NotifyPropertyChanged("RiderIndex");


				}
			}
		}

		private string _xAxisCaptionAddition;
		public string XAxisCaptionAddition {
			get { return _xAxisCaptionAddition; }
			set {
				if (_xAxisCaptionAddition != value) {
					_xAxisCaptionAddition = value;
					NotifyPropertyChanged("XAxisCaptionAddition");
				}
			}
		}

		private bool _showSignalNames;
		public bool ShowSignalNames {
			get {
				return _showSignalNames;
			}
			set {
				if (_showSignalNames != value) {
					_showSignalNames = value;
					NotifyPropertyChanged("ShowSignalNames");
				}
			}
		}

		private bool _connectedRidersMainActor;
		public bool ConnectedRidersMainActor {
			get {
				return _connectedRidersMainActor;
			}
			set {
				if (_connectedRidersMainActor != value) {
					_connectedRidersMainActor = value;
					NotifyPropertyChanged("ConnectedRidersMainActor");
				}
			}
		}

		private bool _connectXYMainActor;
		public bool ConnectXYMainActor {
			get {
				return _connectXYMainActor;
			}
			set {
				if (_connectXYMainActor != value) {
					_connectXYMainActor = value;
					NotifyPropertyChanged("ConnectXYMainActor");
				}
			}
		}


		/// <summary>
		/// Each of the three zoom flags re-derives ZoomType before raising its own event. When
		/// ZoomType actually changes, its event therefore fires ahead of the flag's event.
		/// </summary>
		private bool _hasZoomInX;
		public bool HasZoomInX {
			get {
				return _hasZoomInX;
			}
			set {
				if (_hasZoomInX != value) {
					_hasZoomInX = value;
					this.SetZoomType();
					NotifyPropertyChanged("HasZoomInX");
				}
			}
		}

		private bool _hasZoomInY;
		public bool HasZoomInY {
			get {
				return _hasZoomInY;
			}
			set {
				if (_hasZoomInY != value) {
					_hasZoomInY = value;
					SetZoomType();
					NotifyPropertyChanged("HasZoomInY");
				}
			}
		}

		private bool _hasZoomInXY;
		public bool HasZoomInXY {
			get {
				return _hasZoomInXY;
			}
			set {
				if (_hasZoomInXY != value) {
					_hasZoomInXY = value;
					SetZoomType();
					NotifyPropertyChanged("HasZoomInXY");
				}
			}
		}

		private bool _zoomOutEnabled;
		public bool ZoomOutEnabled {
			get {
				return _zoomOutEnabled;
			}
			set {
				if (_zoomOutEnabled != value) {
					_zoomOutEnabled = value;
					NotifyPropertyChanged("ZoomOutEnabled");
				}
			}
		}

		/// <summary>
		/// Assigning a new list raises RestartZoomList. Adding or removing items raises only the
		/// collection's own CollectionChanged, not PropertyChanged here.
		/// </summary>
		private ObservableCollection<ZoomRect> _restartZoomList = new ObservableCollection<ZoomRect>();
		public ObservableCollection<ZoomRect> RestartZoomList {
			get {
				return _restartZoomList;
			}
			set {
				if (_restartZoomList != value) {
					_restartZoomList = value;
					NotifyPropertyChanged("RestartZoomList");
				}
			}
		}

		/// <summary>
		/// The rect is appended only when its IsValid check against the current list accepts it.
		/// Otherwise the call returns and the list is unchanged.
		/// </summary>
		public void AddToRestartZoomList(ZoomRect rect) {
			if (rect.IsValid(this.RestartZoomList)) {
				this.RestartZoomList.Add(rect);
			}
		}

		private bool _unzoomAllEnabled;
		public bool UnzoomAllEnabled {
			get {
				return _unzoomAllEnabled;
			}
			set {
				if (_unzoomAllEnabled != value) {
					_unzoomAllEnabled = value;
					NotifyPropertyChanged("UnzoomAllEnabled");
				}
			}
		}

		private bool _isDuringZoom;
		public bool IsDuringZoom {
			get {
				return _isDuringZoom;
			}
			set {
				if (_isDuringZoom != value) {
					_isDuringZoom = value;
					NotifyPropertyChanged("IsDuringZoom");
				}
			}
		}

		/// <summary>
		/// The default X range is 0 to 10.
		/// </summary>
		private NationalInstruments.Controls.Range<double> _xRange = new NationalInstruments.Controls.Range<double>(0d, 10d);
		public NationalInstruments.Controls.Range<double> XRange {
			get {
				return _xRange;
			}
			set {
				if (_xRange != value) {
					// The new value is always stored, but the event is raised only outside a zoom
					// and only when a bound actually moved. For example, 0..10 → 0..20 during a
					// zoom is stored silently. Ending the zoom later does not re-raise XRange, so
					// a caller that needs a refresh must raise it explicitly.
					bool notify = !this.IsDuringZoom && (_xRange.Minimum != value.Minimum || _xRange.Maximum != value.Maximum);
					_xRange = value;
					if (notify) {
						NotifyPropertyChanged("XRange");
					}
				}
			}
		}

		/// <summary>
		/// The default Y range is -40 to 40, with the same storing and notification rule as XRange.
		/// </summary>
		private NationalInstruments.Controls.Range<double> _yRange = new NationalInstruments.Controls.Range<double>(-40d, 40d);
		public NationalInstruments.Controls.Range<double> YRange {
			get {
				return _yRange;
			}
			set {
				if (_yRange != value) {
					bool notify = !this.IsDuringZoom && (_yRange.Minimum != value.Minimum || _yRange.Maximum != value.Maximum);
					_yRange = value;
					if (notify) {
						NotifyPropertyChanged("YRange");
					}
				}
			}
		}

		private bool _isYScaleFreeze;

		public bool IsYScaleFreeze
		{
			get { return _isYScaleFreeze; }
			set {
				if (_isYScaleFreeze != value) {
					_isYScaleFreeze = value;
					NotifyPropertyChanged("IsYScaleFreeze");
				}
			}
		}

		private bool axisScaleJoint;

		public bool AxisScaleJoint
		{
			get { return axisScaleJoint; }
			set {
				if (axisScaleJoint != value) {
					axisScaleJoint = value;
					NotifyPropertyChanged("AxisScaleJoint");
				}
			}
		}

		/// <summary>
		/// PaddingMax, PaddingMin, YAxisMinWidth and PlotAreaBackground have no equality check.
		/// They raise an event on every assignment, even when the value is the same.
		/// </summary>
		private int _paddingMax;
		public int PaddingMax {
			get { return _paddingMax; }
			set {
				this._paddingMax = value;
				NotifyPropertyChanged("PaddingMax");
			}
		}

		private int _paddingMin;
		public int PaddingMin {
			get { return _paddingMin; }
			set {
				_paddingMin = value;
				NotifyPropertyChanged("PaddingMin");
			}
		}

		private LineStyleGallerex _gridLineStyle = LineStyleGallerex.Dot;
		public LineStyleGallerex GridLineStyle {
			get { return _gridLineStyle; }
			set {
				if (_gridLineStyle != value) {
					_gridLineStyle = value;
					NotifyPropertyChanged("GridLineStyle");
				}
			}
		}

		private GridDensityEnum _gridDensity;
		public GridDensityEnum GridDensity {
			get { return _gridDensity; }
			set {
				if (_gridDensity != value) {
					_gridDensity = value;
					NotifyPropertyChanged("GridDensity");
				}
			}
		}

		private bool _isScaleSmallFont = true;
		public bool IsScaleSmallFont {
			get {
				return _isScaleSmallFont;
			}
			set {
				if (_isScaleSmallFont != value) {
					_isScaleSmallFont = value;
					NotifyPropertyChanged("IsScaleSmallFont");
				}
			}
		}

		private bool _visible;
		public bool Visible {
			get { return _visible; }
			set {
				if (_visible != value) {
					_visible = value;
					NotifyPropertyChanged("Visible");
				}
			}
		}

		private bool _expanded;
		public bool Expanded {
			get { return _expanded; }
			set {
				if (_expanded != value) {
					_expanded = value;
					NotifyPropertyChanged("Expanded");
				}
			}
		}

		private int _yAxisMinWidth;
		public int YAxisMinWidth {
			get { return _yAxisMinWidth; }
			set {
				_yAxisMinWidth = value;
				NotifyPropertyChanged("YAxisMinWidth");
			}
		}

		private bool _existSameXAxisName;
		public bool ExistSameXAxisName {
			get {
				return _existSameXAxisName;
			}
			set {
				if (_existSameXAxisName != value) {
					_existSameXAxisName = value;
					// Clearing this flag also sets ConnectXYMainActor and ConnectedRidersMainActor
					// to false. Their events fire before ExistSameXAxisName's own event, and only
					// for flags that were true.
					if (!_existSameXAxisName) {
						ConnectXYMainActor = false;
						ConnectedRidersMainActor = false;
					}
					NotifyPropertyChanged("ExistSameXAxisName");
				}
			}
		}

		private bool _isYAxisVisible = true;
		public bool IsYAxisVisible {
			get { return _isYAxisVisible; }
			set {
				if (_isYAxisVisible != value) {
					_isYAxisVisible = value;
					NotifyPropertyChanged("IsYAxisVisible");
				}
			}
		}

		/// <summary>
		/// Each instance starts with its own white brush. Replacing the brush notifies, but
		/// changing the existing brush's Color raises nothing here.
		/// </summary>
		private SolidColorBrush plotAreaBackground = new SolidColorBrush(Colors.White);
		public SolidColorBrush PlotAreaBackground {
			get { return plotAreaBackground; }
			set {
				plotAreaBackground = value;
				NotifyPropertyChanged("PlotAreaBackground");
			}
		}

		/// <summary>
		/// Plain auto-property that raises no change event.
		/// </summary>
		public RectangleF AbsoluteBounds { get; set; }

		private int _recordingLength;
		public int RecordingLength {
			get { return _recordingLength; }
			set {
				if (_recordingLength != value) {
					_recordingLength = value;
					NotifyPropertyChanged("RecordingLength");
				}
			}
		}

		private ZoomType _zoomType;
		public ZoomType ZoomType {
			get { return _zoomType; }
			set {
				if (_zoomType != value) {
					_zoomType = value;
					NotifyPropertyChanged("ZoomType");
				}
			}
		}

		private double _autoDisplayTime;
		public double AutoDisplayTime {
			get { return _autoDisplayTime; }
			set {
				if (_autoDisplayTime != value) {
					_autoDisplayTime = value;
					NotifyPropertyChanged("AutoDisplayTime");
				}
			}
		}

		private bool _isBoldTitle;
		public bool IsBoldTitle {
			get { return _isBoldTitle; }
			set {
				if (_isBoldTitle != value) {
					_isBoldTitle = value;
					NotifyPropertyChanged("IsBoldTitle");
				}
			}
		}

		private bool _isInfoOpen;
		public bool IsInfoOpen {
			get { return _isInfoOpen; }
			set {
				if (_isInfoOpen != value) {
					_isInfoOpen = value;
					NotifyPropertyChanged("IsInfoOpen");
				}
			}
		}

		/// <summary>
		/// Raises the event only when a handler is attached. It is public, so callers can force a
		/// refresh for a property whose setter would skip an unchanged value.
		/// </summary>
		public void NotifyPropertyChanged(string property) {
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(property));
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Priority is X, then Y, then XY, falling back to None. For example, HasZoomInX and
		/// HasZoomInXY both true gives InX. Clearing HasZoomInX then makes it InXY.
		/// </summary>
		private void SetZoomType() {

			if (this.HasZoomInX) {
				this.ZoomType = Model.ZoomType.InX;

			} else if (this.HasZoomInY) {
				this.ZoomType = Model.ZoomType.InY;

			} else if (this.HasZoomInXY) {
				this.ZoomType = Model.ZoomType.InXY;

			} else {
				this.ZoomType = Model.ZoomType.None;
			}
			///change zoom type according to other values
			///if no value true set to NONE

		}
	}
}
