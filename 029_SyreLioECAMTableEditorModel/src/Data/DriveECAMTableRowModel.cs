/*
 * Adds a pitch value and a too-high-pitch flag to the row model of its base class. Changing
 * PhasePitch records an undo entry and raises a notification. Unless Ignore is set, it also
 * publishes a global PitchChanged event. IsTooHighPitch is set from outside and only raises a
 * notification.
 */
using SyreLio.Core.Base.Undo;
using SyreLio.Target.Model;
using System;
using Common.Logging;

namespace SyreLio.ECAMTableEditor.Model.Data
{
    public class DriveECAMTableRowModel : GMASECAMTableRowModel
    {
        public DriveECAMTableRowModel(UndoModel undoModel)
            : base(undoModel)
        {
        }

        UInt32 _phasePitch;
        public UInt32 PhasePitch
        {
            get { return _phasePitch; }
            set
            {
                // Equal values return early, so reassigning the same pitch adds no undo entry and
                // publishes no event.
                if (_phasePitch != value)
                {
                    UpdateUndoModel(_phasePitch, value, (int)UndoAttributeType.PITCH);
                    _phasePitch = value;
                    NotifyProperty("PhasePitch", !Ignore);

                    if (!Ignore)
                        ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.PitchChanged, this);
                }
            }
        }

        bool _isTooHighPitch;
        public bool IsTooHighPitch
        {
            get { return _isTooHighPitch; }
            set
            {
                _isTooHighPitch = value;
                NotifyProperty("IsTooHighPitch", false);
            }
        }
    }
}
