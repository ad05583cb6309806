/*
 * Holds one experiment step's result. Its value dictionary is not stored here: reads and writes
 * pass straight through to ExpStepModel.Values. It also keeps an identified plant, whose name is
 * derived on demand, so setting Plant raises change notices for both Plant and PlantName.
 */
using System;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Interfaces;
using SyreLio.Core.Base.Collections;
using SyreLio.Tuner.A.AG;
using SyreLio.ExperimentBaseTool.Model;

namespace SyreLio.AutomatedIdentification.Model
{
    public class AutomatedIdentificationExpStepResultModel : ExpStepResultModel, IDynamicValues
    {
        public ObservableDictionary<Object, DoubleValue> Values { get { return ExpStepModel.Values; } set { ExpStepModel.Values = value; } }

        public string PlantName
        {
            get
            {
                // A null plant yields a null name rather than throwing.
                return Plant != null ? Plant.Name : null;
            }
        }

        VelocityPlantIdentWrapper _plant;
        public VelocityPlantIdentWrapper Plant
        {
            get { return this._plant; }
            set
            {
                if (this._plant != value)
                {
                    this._plant = value;
                    base.OnPropertyChanged("Plant");
                    base.OnPropertyChanged("PlantName");
                }
            }
        }

        #region ctor
        public AutomatedIdentificationExpStepResultModel()
        {
        }
        #endregion
    }
}
