/*
 * Row model whose master position is a plain number. The class supplies that number to its base
 * class through the GetMasterPoint and SetMasterPoint overrides. Setting MasterPos records undo
 * and publishes a gap validation event. Only the RawMasterPosChanged publish depends on Ignore.
 */
using SyreLio.Core.Base.Undo;

namespace SyreLio.ECAMTableEditor.Model.Data
{
    public class DriveRawDataECAMTableRowModel : ECAMTableRowModel
    {
        public DriveRawDataECAMTableRowModel(UndoModel undoModel)
            : base(undoModel)
        {
        }

        public DriveRawDataECAMTableRowModel(UndoModel undoModel, double masterPos, double slavePos)
            : base(undoModel)
        {
            // Ignore is on during these assignments, so building a row publishes no
            // RawMasterPosChanged event.
            Ignore = true;
            this.MasterPos = masterPos;
            this.SlavePos = slavePos;
            Ignore = false;
        }

        double _masterPos;
        public double MasterPos
        {
            get { return _masterPos; }
            set
            {
                if (_masterPos != value)
                {
                    UpdateUndoModel(_masterPos, value, (int)UndoAttributeType.MASTER_POS);
                    _masterPos = value;

                    // This publish is not guarded by Ignore, so the gap check also runs for rows
                    // built by the constructor.
                    ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.ValidateMasterGapConsistent, this);

                    NotifyProperty("MasterPos", true);

                    if (!Ignore)
                        ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.RawMasterPosChanged, this);
                }
            }
        }

        protected override double GetMasterPoint()
        {
            return MasterPos;
        }

        protected override void SetMasterPoint(double masterPos)
        {
            // Writing through the property gives base-class writes the same undo entry and events
            // as a direct set.
            this.MasterPos = masterPos;
        }
    }
}
