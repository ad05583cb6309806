/*
 * Row model whose master position is a MasterPointModel object rather than a number, plus a curve
 * style and flags for connecting velocity, acceleration and cycle-time errors. The row listens to
 * the point's PropertyChanged event. When the position changes and the change is not marked
 * internal, the row records an undo entry from OldPosition to Position and publishes a gap
 * validation event. GetMasterPoint and SetMasterPoint let the base class read and write the
 * position through the point.
 */
using SyreLio.Core.Base.Undo;
using SyreLio.Target.Model;
using System.ComponentModel;
using Common.Logging;

namespace SyreLio.ECAMTableEditor.Model.Data
{
    public class GMASECAMTableRowModel : ECAMTableRowModel
    {
        public GMASECAMTableRowModel(UndoModel undoModel)
            : base(undoModel)
        {
        }

        MasterPointModel _masterPos;
        public MasterPointModel MasterPos
        {
            get { return _masterPos; }
            set
            {
                // Detaching from the previous point stops it from feeding undo entries into this
                // row.
                if (_masterPos != null)
                    _masterPos.PropertyChanged -= _masterPos_PropertyChanged;
                _masterPos = value;
                // The value must not be null, because subscribing dereferences it.
                _masterPos.PropertyChanged += _masterPos_PropertyChanged;
                NotifyProperty("MasterPos", !Ignore);
            }
        }

        protected override double GetMasterPoint()
        {
            // A row without a point reports 0 as its master position.
            if (MasterPos != null)
                return MasterPos.Position;
            else
                return 0;
        }

        protected override void SetMasterPoint(double masterPos)
        {
            // Without a point, the write is dropped.
            if (MasterPos != null)
                MasterPos.Position = masterPos;
        }

        void _masterPos_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Internal position changes return here and add no undo entry and no validation event.
            if (MasterPos.IsInternalChange)
                return;
            UpdateUndoModel(_masterPos.OldPosition, _masterPos.Position, (int)ECAMTableRowModel.UndoAttributeType.MASTER_POS);
            ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.ValidateMasterGapConsistent, this);
        }

        /// <summary>
        /// New rows start with Polynom5Interp.
        /// </summary>
        CurveStyle _curveStyle = CurveStyle.Polynom5Interp;
        public  CurveStyle CurveStyle
        {
            get { return _curveStyle; }
            set
            {
                if (_curveStyle != value)
                {
                    UpdateUndoModel(_curveStyle, value, (int)UndoAttributeType.CURVE_TYPE);
                    _curveStyle = value;
                    NotifyProperty("CurveStyle", true);

                    if (!Ignore)
                        ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.CurveStyleChanged, this);
                }
            }
        }

        /// <summary>
        /// This flag and the ones below bypass undo and events; they only raise a notification.
        /// </summary>
        bool _isConnectingVel;
        public bool IsConnectingVel
        {
            get { return _isConnectingVel; }
            set
            {
                _isConnectingVel = value;
                NotifyProperty("IsConnectingVel", false);
            }
        }

        double _connectingVel;
        public double ConnectingVel
        {
            get { return _connectingVel; }
            set
            {
                _connectingVel = value;
                NotifyProperty("ConnectingVel", false);
            }
        }

        bool _isConnectingAcc;
        public bool IsConnectingAcc
        {
            get { return _isConnectingAcc; }
            set
            {
                _isConnectingAcc = value;
                NotifyProperty("IsConnectingAcc", false);
            }
        }

        double _connectingAcc;
        public double ConnectingAcc
        {
            get { return _connectingAcc; }
            set
            {
                _connectingAcc = value;
                NotifyProperty("ConnectingAcc", false);
            }
        }

        bool _cycleTimeError;
        public bool CycleTimeError
        {
            get { return _cycleTimeError; }
            set
            {
                _cycleTimeError = value;
                NotifyProperty("CycleTimeError", false);
            }
        }
    }
}
