/*
 * Describes one chart cursor: its name and type, its position in data coordinates plus a relative
 * position, and its drawing style. Changes are broadcast through PropertyChanged, and position
 * moves also go through a separate PositionChanged event. SetX and SetY move one coordinate
 * through the Position setter. Clone builds a new cursor carrying the name, type, position, format
 * and value-display flags.
 */
using System.ComponentModel;

namespace SyreLio.Recorder.Model {
    using DraleLix.Common.EASComponents.Recording;
    using System;
    using System.Drawing;
    using System.Windows;
    using Point = System.Windows.Point;

    public class CursorData :INotifyPropertyChanged,ICloneable {
        public object CursorMonitor = new object();
        public CursorData(string name, CursorType cursorType) {
            Name = name;
            // Both coordinates start as NaN. Point equality compares doubles, so NaN never equals
            // NaN, and any later assignment, even of NaN, NaN, counts as a change and raises both
            // events.
            _position = new Point(double.NaN, double.NaN);            
            InterpolatedLocation = PointF.Empty;
            this.CursorType = cursorType;
        }

		public event EventHandler<PositionChangedEventArgs> PositionChanged;
		public event PropertyChangedEventHandler PropertyChanged;
		public string Name { get; set; }

		public CursorType CursorType { get; set; }
		
		private Point _position;
        public Point Position {
            get {
                return _position;
            }
            set {
                // PositionChanged, which carries the new position, is raised before
                // PropertyChanged("Position").
                if (this._position != value) {
                    this._position = value;
					this.NotifyPositionChanged();
                    this.NotifyPropertyChanged("Position");
                }
            }
		}

		private Point _relativePosition;
		public Point RelativePosition { 
			get {
				return _relativePosition;
			}
			set {
				if (_relativePosition != value) {
					_relativePosition = value;
					NotifyPropertyChanged("RelativePosition");
				}
			}
		}
		public PointF InterpolatedLocation { get; set; }
        public bool ShowValuesAtCursor {
            get {
                return _showValuesAtCursor;
            }
            set {
                if (_showValuesAtCursor != value) {
                    _showValuesAtCursor = value;
                    this.NotifyPropertyChanged("ShowValuesAtCursor");
                }
            }
        }
        public string Format { get; set; }
		private bool _needUpdate;
		public bool NeedUpdate {
            get {
                return this._needUpdate;
            }
            set {
                if (this._needUpdate != value) {
                    this._needUpdate = value;
                    this.NotifyPropertyChanged("NeedUpdate");
                }
            }
        }
        public bool SuspendPaint { get; set; }
        private bool _showValuesAtCursor;

		public Color Color {
			get {
				return _color;
			}
			set {
				if (_color != value) {
					_color = value;
					NotifyPropertyChanged("Color");
				}
			}
		}

		private LineStyleGallerex _lineStyle;
		public LineStyleGallerex LineStyle {
			get {
				return _lineStyle;
			}
			set {
				if (_lineStyle != value) {
					_lineStyle = value;
					NotifyPropertyChanged("LineStyle");
				}
			}
		}

		private LineWidth _lineWidth = LineWidth._1;
		public LineWidth LineWidth {
			get {
				return _lineWidth;
			}
			set {
				if (_lineWidth != value) {
					_lineWidth = value;
					NotifyPropertyChanged("LineWidth");
				}
			}
		}

		/// <summary>
		/// Each call builds a new Point that keeps the other coordinate, so it goes through the
		/// Position setter and raises its events. SetX on a fresh cursor yields (x, NaN).
		/// </summary>
		public void SetX(double x) {
            this.Position = new Point(x, this.Position.Y);
        }
        public void SetY(double y) {
            this.Position = new Point(this.Position.X, y);
        }
        public void NotifyPropertyChanged(string property) {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

		/// <summary>
		/// Cursors draw in black unless told otherwise. This Color is System.Drawing.Color, while
		/// Position uses System.Windows.Point.
		/// </summary>
		Color _color = System.Drawing.Color.Black;

		/// <summary>
		/// Position and the value-display flag are written straight to their fields, so the clone
		/// raises no events. Color, line style, line width, relative position, interpolated
		/// location and SuspendPaint keep constructor defaults. Event subscribers stay with the
		/// original.
		/// </summary>
		public virtual object Clone() {
            return new CursorData(this.Name, this.CursorType) {
                _showValuesAtCursor = this._showValuesAtCursor,
                _position = this._position,                
                Format = this.Format,
                NeedUpdate = this.NeedUpdate
            };
        }

        /// <summary>
        /// Raises PositionChanged with the current Position when a handler is attached. It is
        /// public, so callers can re-announce a position without changing it.
        /// </summary>
        public void NotifyPositionChanged() {
            if (PositionChanged != null)
                PositionChanged(this,new PositionChangedEventArgs(Position));
        }
    }
}
