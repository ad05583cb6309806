using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Xml.Linq;
using Common.Logging;
using SyreLio.Core.Base.Strings;
using SyreLio.ErrorProcessing;
using SyreLio.Tuner.A;
using SyreLio.Tuner.A.AC;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Tuner.Model;

namespace SyreLio.Tuner.Command.CurrentLoop
{
    /// <summary>
    /// Saves the current controller and all current plants of the selected drive to a current
    /// plants file (XML).
    /// </summary>
    public class SavePlantsCommand : ICommand
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SavePlantsCommand));

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return parameter is CurrentBasePageModel;
        }

        public void Execute(object parameter)
        {
            CurrentBasePageModel model = parameter as CurrentBasePageModel;
            if (model == null || model.ToolModel == null)
                return;

            string path = PlantsFileDialog.Ask(model.ToolModel, NotationConventions.CurrentControllerExt, true);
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
            CurrentControllerClass controller = toolModel.GenericModel.Controller;
            XElement root = new XElement("CurrentPlants",
                new XElement("Controller",
                    new XAttribute("Kp", controller.Kp),
                    new XAttribute("Ki", controller.Ki),
                    new XAttribute("SampleTime", controller.SampleTime),
                    new XAttribute("Xp5", controller.Xp5),
                    new XAttribute("Xp6", controller.Xp6),
                    new XAttribute("Xa1", controller.Xa1),
                    new XAttribute("Xa2", controller.Xa2),
                    new XAttribute("Xa3", controller.Xa3)),
                toolModel.ParamsModel.CurrentPlantIdents.Select(wrapper => new XElement("Plant",
                    new XAttribute("Name", wrapper.Name),
                    new XAttribute("Checked", wrapper.Checked),
                    new XAttribute("IdentType", wrapper.Data.IdentType),
                    new XAttribute("ActivePhase", wrapper.Data.ActivePhase),
                    new XAttribute("Gain", wrapper.Data.Gain),
                    new XAttribute("TimeConstant", wrapper.Data.TimeConstant),
                    wrapper.Data.PlantResponse.Select(point => new XElement("Point",
                        new XAttribute("F", point.Key.F),
                        new XAttribute("Magnitude", point.Value.Resp.Magnitude),
                        new XAttribute("Phase", point.Value.Resp.Phase))))));
            try
            {
                root.Save(path);
                return true;
            }
            catch (Exception ex)
            {
                log.Error(string.Format("Exception when trying to save file {0}: {1}", path, ex.Message));
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Tuner, true, "SaveFile", path, ex.Message);
                return false;
            }
        }
    }

    /// <summary>
    /// Loads a current plants file: its controller becomes the tool's current controller and its
    /// plants replace the current plants of the selected drive.
    /// </summary>
    public class LoadPlantsCommand : ICommand
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(LoadPlantsCommand));

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return parameter is TunerToolModel;
        }

        public void Execute(object parameter)
        {
            TunerToolModel toolModel = parameter as TunerToolModel;
            if (toolModel == null)
                return;

            string path = PlantsFileDialog.Ask(toolModel, NotationConventions.CurrentControllerExt, false);
            if (path != null)
            {
                Load(toolModel, path);
            }
        }

        /// <summary>
        /// Reads the whole file before anything changes; false (and the user is told, the tool left
        /// as it was) when it can't be read.
        /// </summary>
        public static bool Load(TunerToolModel toolModel, string path)
        {
            CurrentControllerClass controller;
            List<CurrentPlantIdentWrapper> plants;
            try
            {
                XElement root = XElement.Load(path);
                controller = ReadController(root.Element("Controller"));
                plants = root.Elements("Plant").Select(ReadPlant).ToList();
            }
            catch (Exception ex)
            {
                log.Error(string.Format("Exception when trying to read file {0}: {1}", path, ex.Message));
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Tuner, true, "File", path, ex.Message);
                return false;
            }

            toolModel.GenericModel.Controller = controller;
            toolModel.ParamsModel.CurrentPlantIdents = plants;

            toolModel.GenericModel.PlantsChangingByFileLoading = true;
            try
            {
                toolModel.GenericModel.OnCurrentControllerAndPlantChanged();
            }
            finally
            {
                toolModel.GenericModel.PlantsChangingByFileLoading = false;
            }
            return true;
        }

        private static CurrentControllerClass ReadController(XElement data)
        {
            return new CurrentControllerClass
            {
                Kp = (double)data.Attribute("Kp"),
                Ki = (double)data.Attribute("Ki"),
                SampleTime = (int)data.Attribute("SampleTime"),
                Xp5 = (int)data.Attribute("Xp5"),
                Xp6 = (int)data.Attribute("Xp6"),
                Xa1 = (int)data.Attribute("Xa1"),
                Xa2 = (int)data.Attribute("Xa2"),
                Xa3 = (int)data.Attribute("Xa3")
            };
        }

        private static CurrentPlantIdentWrapper ReadPlant(XElement data)
        {
            CurrentPlantIdentClass plant = new CurrentPlantIdentClass
            {
                IdentType = (CurrentPlantIdentType)Enum.Parse(typeof(CurrentPlantIdentType), (string)data.Attribute("IdentType")),
                ActivePhase = (ActivePhaseEnum)Enum.Parse(typeof(ActivePhaseEnum), (string)data.Attribute("ActivePhase")),
                Gain = (double)data.Attribute("Gain"),
                TimeConstant = (double)data.Attribute("TimeConstant")
            };
            foreach (XElement point in data.Elements("Point"))
            {
                plant.PlantResponse[new Freq((double)point.Attribute("F"))] = new CurrentPlantFreqResponse
                {
                    Resp = new FrequencyResponse { Magnitude = (double)point.Attribute("Magnitude"), Phase = (double)point.Attribute("Phase") }
                };
            }
            return new CurrentPlantIdentWrapper((string)data.Attribute("Name"), plant, (bool)data.Attribute("Checked"));
        }
    }
}
