/*
 * Holds a master point collection that is created on demand, and builds copies of it made of new
 * point objects.
 */
using SyreLio.Core.Base.Undo;
using SyreLio.Target.Model;
using System;
using System.Linq;
using System.Collections.ObjectModel;
using Common.Logging;

namespace SyreLio.ECAMTableEditor.Model.Data
{
    public class MasterPointsModel
    {
        ObservableCollection<MasterPointModel> _points;
        public ObservableCollection<MasterPointModel> Points
        {
            get
            {
                // The getter never returns null. If the collection was set to null, a new empty
                // one is made on the next read.
                if (_points == null)
                    _points = new ObservableCollection<MasterPointModel>();

                return _points;
            }
            set { _points = value; }
        }

        public MasterPointsModel CloneReferences()
        {
            MasterPointsModel newMasterPoints = new MasterPointsModel();

            for (int i = 0; i < Points.Count(); i++)
            {
                // Each copy is a new MasterPointModel built from Position alone, so changing a
                // copied point leaves the original object untouched.
                newMasterPoints.Points.Add(new MasterPointModel(Points[i].Position));
            }

            return newMasterPoints;
        }
    }
}
