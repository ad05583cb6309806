using System;
using System.Collections.Generic;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Core.Base.Strings;
using SyreLio.ErrorProcessing;
using SyreLio.Tuner.A;
using SyreLio.Tuner.A.AB;
using SyreLio.Tuner.A.AD;
using SyreLio.Tuner.A.AF;
using SyreLio.Tuner.A.AG;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.Velocity_Position;

namespace SyreLio.Tuner.Command.VelocityPosition
{
    /// <summary>
    /// Saves all velocity plants of the selected drive, with the drive's velocity, position and
    /// gantry controllers and its scheduled filters, to a velocity plants file (written by the
    /// tuner engine).
    /// </summary>
    public class SaveVelocityPlantsCommand : ICommand
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SaveVelocityPlantsCommand));

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return parameter is VelocityPositionBaseModel;
        }

        public void Execute(object parameter)
        {
            VelocityPositionBaseModel model = parameter as VelocityPositionBaseModel;
            if (model == null || model.ToolModel == null)
                return;

            string path = PlantsFileDialog.Ask(model.ToolModel, NotationConventions.VelocityControllerExt, true);
            if (path != null)
            {
                Save(model.ToolModel, path);
            }
        }

        /// <summary>
        /// Writes the file; false (and the user is told) when it can't be written.
        /// </summary>
        public static bool Save(TunerToolModel toolModel, string path)
        {
            // The controllers are read from the drive's parameters, as the tool shows them.
            VelocityControllerClass velocityController = new VelocityControllerClass();
            PositionControllerClass positionController = new PositionControllerClass();
            VelocityControllerClass gantryVelocityController = new VelocityControllerClass();
            PositionControllerClass gantryPositionController = new PositionControllerClass();
            FiltersHelper.UpdateVelocityController(velocityController, toolModel);
            FiltersHelper.UpdatePositionController(positionController, toolModel);
            FiltersHelper.UpdateGantryVelocityController(gantryVelocityController, toolModel);
            FiltersHelper.UpdateGantryPositionController(gantryPositionController, toolModel);

            VelocityControllerStruct velocity = velocityController.ConvertToStruct();
            PositionControllerStruct position = positionController.ConvertToStruct();
            GantryControllerStruct gantry = new GantryControllerStruct(gantryVelocityController.ConvertToStruct(), gantryPositionController.ConvertToStruct());

            FilterStruct[] firstScheduled, secondScheduled, positionScheduled;
            int firstScheduling, secondScheduling, positionScheduling;
            FiltersHelper.FillScheduledFilters(toolModel, out firstScheduled, out secondScheduled, out positionScheduled,
                                               out firstScheduling, out secondScheduling, out positionScheduling);

            List<VelocityPlantIdentClass> plants;
            List<VelocityPlantFrequencyTableClass> tables;
            int count = toolModel.ParamsModel.GetVelocityPlants(out plants, out tables);
            VelocityPlantIdentStruct[] plantStructs = new VelocityPlantIdentStruct[count];
            VelocityPlantFrequencyTable[] tableStructs = new VelocityPlantFrequencyTable[count];
            for (int i = 0; i < count; i++)
            {
                plantStructs[i] = plants[i].ConvertToStruct();
                tableStructs[i] = tables[i] == null ? new VelocityPlantFrequencyTable() : tables[i].ConvertToStruct();
            }

            int status = 0;
            A20.VelPosPlantsSave(path, plantStructs, tableStructs, count, ref velocity, ref position, ref gantry,
                                 firstScheduled, firstScheduling, secondScheduled, secondScheduling, positionScheduled, positionScheduling, ref status);
            if (status != 0)
            {
                log.Error(string.Format("Failed to save the velocity plants file {0}", path));
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Tuner, true, "SaveFile", path);
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Loads a velocity plants file: its controllers become the tool's velocity, position and
    /// gantry controllers (the pages then write them to the drive) and its plants replace the
    /// velocity plants of the selected drive.
    /// </summary>
    public class LoadVelocityPlantsCommand : ICommand
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(LoadVelocityPlantsCommand));

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return parameter is VelocityPositionBaseModel;
        }

        public void Execute(object parameter)
        {
            VelocityPositionBaseModel model = parameter as VelocityPositionBaseModel;
            if (model == null || model.ToolModel == null)
                return;

            string path = PlantsFileDialog.Ask(model.ToolModel, NotationConventions.VelocityControllerExt, false);
            if (path != null)
            {
                Load(model.ToolModel, path);
            }
        }

        /// <summary>
        /// Reads the file; false (and the user is told, the tool left as it was) when it can't be
        /// read. Plants beyond the tool's limit, or with invalid data, are left out with the same
        /// messages as identified ones.
        /// </summary>
        public static bool Load(TunerToolModel toolModel, string path)
        {
            VelocityPlantIdentStruct[] plantStructs = null;
            VelocityPlantFrequencyTable[] tableStructs = null;
            int count = 0;
            VelocityControllerStruct velocity = new VelocityControllerStruct();
            PositionControllerStruct position = new PositionControllerStruct();
            GantryControllerStruct gantry = new GantryControllerStruct();
            int status = 0;
            A20.VelPosPlantsLoad(path, ref plantStructs, ref tableStructs, ref count, ref velocity, ref position, ref gantry, ref status);
            if (status != 0)
            {
                log.Error(string.Format("Failed to read the velocity plants file {0}", path));
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Tuner, true, "File", path);
                return false;
            }

            List<VelocityPlantIdentWrapper> plants = new List<VelocityPlantIdentWrapper>(count);
            for (int i = 0; i < count; i++)
            {
                if (!BaseModelWithVelocityPlant.AddVelocityPlantIdent(plants, VelocityPlantIdentClass.ConvertFromStruct(plantStructs[i]),
                                                                      new VelocityPlantFrequencyTableClass(tableStructs[i])) && plants.Count >= TunerGenericModel.MAX_PLANTS)
                {
                    break;
                }
            }

            TunerGenericModel genericModel = toolModel.GenericModel;
            genericModel.VelocityController = VelocityControllerClass.ConvertFromStruct(velocity);
            genericModel.PositionController = PositionControllerClass.ConvertFromStruct(position);
            genericModel.GantryVelocityController = VelocityControllerClass.ConvertFromStruct(gantry.Velocity);
            genericModel.GantryPositionController = PositionControllerClass.ConvertFromStruct(gantry.Position);
            toolModel.ParamsModel.VelocityPlantIdents = plants;

            genericModel.PlantsChangingByFileLoading = true;
            try
            {
                genericModel.OnVelocityControllerAndPlantChanged();
            }
            finally
            {
                genericModel.PlantsChangingByFileLoading = false;
            }
            return true;
        }
    }
}
