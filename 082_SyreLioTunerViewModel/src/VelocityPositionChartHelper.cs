/*
 * Turns plant frequency responses into Bode and Nichols chart series for the velocity-loop and
 * position-loop tuner views. The loop entry points take a plant list, and the controller and
 * filter entry points build one synthetic plant on a generated frequency grid. Most entry points
 * pass the plants to calls such as A31_M1, A25_M1, A26_M1, A24_M1 or A22_M1 and then run
 * VerifyPlantsBeforeDrawing. They then set chart titles and hand drawing to
 * RefreshVelocityPositionLoopBodeChart or RefreshVelocityPositionLoopNicholsChart. Everything
 * shares the recorder model's ChartDataList: slot 0 holds magnitude or Nichols, slot 1 phase and
 * slot 2 amplitude. A successful refresh ends with ChartsEnable set true, and an invalid plant
 * sets it false.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using SyreLio.Recorder.Model;
using SyreLio.Tuner.A;
using SyreLio.Tuner.Model.Velocity_Position;
using SyreLio.Tuner.Model.VelocityLoop;
using SyreLio.Core.Model;
using SyreLio.Target.Model.TargetDevices;
using System.Linq;
using SyreLio.Tuner.A.AG;
using SyreLio.Tuner.A.AF;
using SyreLio.ErrorProcessing;


namespace SyreLio.Tuner.ViewModel
{
    /// <summary>
    /// Used to contain functions for receiving IFreqResp data and represent it as a chart.
    /// </summary>
    public class VelocityPositionChartHelper
    {

        #region Public functions

        /// <summary>
        /// Draws the velocity open-loop or closed-loop response for the given plants. Plants whose
        /// IdentType is Combine are kept apart from the rest, and all other plants go to A31_M1
        /// with the velocity controller, the scheduling index and the converted plot type. Any
        /// failure shows InvalidPlant on the status bar and disables the charts. Otherwise titles
        /// are set, unless dataOnly is set, and the Bode or Nichols helper draws.
        /// </summary>
        public static void RefreshVelocityLoopChart(RecorderToolModel recorderModel, List<VelocityPlantIdentWrapper> plants, bool bodeChart, VelocityPositionPlotType plotType, VelocityControllerClass velController, PositionControllerClass posController, int schedulingIndex, int velGainMargin, int velPhaseMargin, bool isVerification, bool isGantry, bool dataOnly)
        {
            // A null list is treated as empty, so neither stage runs and verification of the empty
            // list passes.
            if (plants == null)
                plants = new List<VelocityPlantIdentWrapper>();
            List<VelocityPlantIdentClass> plantsData = plants.AsEnumerable().Select(x => x.Data).ToList();
            // Splitting by IdentType sends Combine plants and every other plant down separate
            // paths below. Both filtered lists come from the same plantsData.
            List<VelocityPlantIdentClass> plantsIdentifiedOrMeasured = plantsData.Where(x => x.IdentType != VelocityAndPositionLoopTunerPlantIdentMethods.Combine).ToList();
            List<VelocityPlantIdentClass> plantsCombined = plantsData.Where(x => x.IdentType == VelocityAndPositionLoopTunerPlantIdentMethods.Combine).ToList();

            VelocityControllerClass vc = velController;

            // err gathers failures from both stages. An exception in the first stage sets -1 and
            // one in the second adds -2, so a failure in both ends at -3. err is also passed by
            // ref to A31_M1, and any nonzero value stops the drawing.
            int err = 0;
            if (plantsIdentifiedOrMeasured.Count > 0)
            {
                try
                {
                    A31.A31_M1(vc, plantsIdentifiedOrMeasured, schedulingIndex, plotType.Convert(), ref err);
                }
                catch
                {
                    err = -1;
                }
            }
            // Combine plants are passed to A22_M1 only for the open-loop plot, with false as the
            // second argument. For closed-loop plots they go on to verification and drawing
            // without that call.
            if (plantsCombined.Count > 0 && plotType == VelocityPositionPlotType.VelocityOpenLoop)
            {
                try
                {
                    A22.A22_M1(plantsCombined, false);
                }
                catch
                {
                    err += -2;
                }
            }
            // The data is taken in the order of plants, which the drawing code walks in step with
            // plantsData.
            plantsData = plants.AsEnumerable().Select(x => x.Data).ToList();

            // A nonzero err or a plant with a negative frequency or infinite values stops here,
            // before any title is changed, so the disabled charts keep their previous titles.
            if (err != 0 || !VerifyPlantsBeforeDrawing(plantsData, isPosition: false))
            {
                EASApplicationContext.Instance.StatusModel.Error(Properties.Resources.InvalidPlant);
                recorderModel.ChartsEnable = false;
                return;
            }


            // Titles are rewritten only on a full refresh. With dataOnly set, the existing chart
            // setup is kept and only signal data is refreshed by the helpers.
            if (!dataOnly)
            {
                // Slots 0 and 1 of ChartDataList are taken as magnitude and phase, so the list
                // must hold at least two charts.
                ChartData velOpenLoopMagData = recorderModel.DispData.ChartDataList[0];
                ChartData velOpenLoopPhaseData = recorderModel.DispData.ChartDataList[1];

                // Any plot type other than VelocityOpenLoop gets closed-loop titles. For those
                // types the Nichols chart is never drawn below.
                switch (plotType)
                {
                    case VelocityPositionPlotType.VelocityOpenLoop:
                        if (bodeChart)
                        {
                            velOpenLoopMagData.ChartPersistent.Name = GetChartName(Properties.Resources.VelocityOpenLoopMagnitude, isGantry);
                            velOpenLoopPhaseData.ChartPersistent.Name = GetChartName(Properties.Resources.VelocityOpenLoopPhase, isGantry);
                        }
                        else
                            velOpenLoopMagData.ChartPersistent.Name = GetChartName(Properties.Resources.VelocityNichols, isGantry);
                        break;
                    default:
                        velOpenLoopMagData.ChartPersistent.Name = GetChartName(Properties.Resources.VelocityClosedLoopMagnitude, isGantry);
                        velOpenLoopPhaseData.ChartPersistent.Name = GetChartName(Properties.Resources.VelocityClosedLoopPhase, isGantry);
                        break;
                }
            }

            // isVelocity=true makes the Bode helper read Resp rather than RespPosition from each
            // response.
            if (bodeChart)
                RefreshVelocityPositionLoopBodeChart(plants, plantsData, recorderModel, true, dataOnly, isVerificationPage: isVerification);
            else if (plotType == VelocityPositionPlotType.VelocityOpenLoop)
            {
                // restrictedArea is true here, so the region derived from velGainMargin and
                // velPhaseMargin is drawn with the plants.
                RefreshVelocityPositionLoopNicholsChart(recorderModel, plants, plantsData, true, true, dataOnly, velGainMargin, velPhaseMargin, isVerification);
            }

            recorderModel.ChartsEnable = true;
        }

        /// <summary>
        /// Shows the velocity controller or one of its filters as a frequency response. It builds
        /// one synthetic plant with empty responses on a generated frequency grid and passes a
        /// clone of it to A31_M1 with the view model's controller, scheduling index and plot type.
        /// Nothing happens when the selected target is not a SingleAxisTargetModel.
        /// </summary>
        public static void RefreshVelocityControllerOrFilterChart(VelocityPositionBaseVM viewModel, bool dataOnly)
        {
            List<VelocityPlantIdentWrapper> plants = new List<VelocityPlantIdentWrapper>();
            SingleAxisTargetModel target = viewModel.ToolModel.SelectedTarget as SingleAxisTargetModel;
            if (target == null)
                return;
            // The axis counts as dual-loop when parameters CA[45] and CA[46] read back as
            // different integers. The flag is stored on the synthetic plant.
            bool isDualLoop = target.GetValueOfParamAsInteger("CA[45]", false) != target.GetValueOfParamAsInteger("CA[46]", false);

            // The grid capacity comes from the application's default velocity controller maker
            // settings, not from the view model.
            int arrayCap = EASApplicationContext.Instance.DefaultSettingsModel.TuningWizardToolSettings.VelocityControllerMakerSettings.VelocityControllerFrequencyArrayCapacity;

            System.Windows.Media.Color color = default(System.Windows.Media.Color);
            // PreparePlantName is given an empty list of existing names, so the single plant gets
            // the name it returns for that case and the color it hands back through out.
            string name = VelocityPlantIdentWrapper.PreparePlantName(new List<string>(), out color, null, null, false, false);
            // The synthetic plant's IdentType is the cast value -1. SampleTime comes from the
            // velocity controller and DualLoop from the parameter comparison above.
            plants.Add(new VelocityPlantIdentWrapper(name, new VelocityPlantIdentClass()
            {
                IdentType = (VelocityAndPositionLoopTunerPlantIdentMethods)(-1),
                SampleTime = viewModel.Model.VelocityController.SampleTime,
                DualLoop = isDualLoop
            }, color, true));

            // The generator gets 1 and 0.8 of the Nyquist frequency 1/(2·SampleTimeSec) as its
            // first two arguments and arrayCap as the third. For SampleTimeSec = 0.0001 the second
            // argument is 0.8 / 0.0002 = 4000.
            double[] freqArray = VelocityControllerMaker.FrequencyArrayGenerator(1, 0.8 / (2 * viewModel.Model.VelocityController.SampleTimeSec), arrayCap);
            // One empty VelPlantFreqResponse is added per grid frequency. These entries are what
            // A31_M1 receives and what gets drawn afterwards.
            foreach (double frequency in freqArray)
            {
                plants[0].Data.PlantResponse.Add(frequency, new VelPlantFreqResponse());
            }


            int err = 0;
            VelocityControllerClass vc = viewModel.Model.VelocityController;
            // A31_M1 and the drawing both get this list of Clone() results. The wrappers in plants
            // still supply names and colors, and the two lists line up by index.
            List<VelocityPlantIdentClass> plantsData = new List<VelocityPlantIdentClass>(plants.AsEnumerable().Select(x => (VelocityPlantIdentClass)x.Data.Clone()));
            try
            {
                A31.A31_M1(vc, plantsData, viewModel.Model.GetSchedulingIndex(), viewModel.Model.PlotType.Convert(), ref err);
            }
            catch
            {
                err = -1;
            }

            // An exception or nonzero err from A31_M1, or a response that fails verification,
            // shows InvalidPlant and disables the charts.
            if (err != 0 || !VerifyPlantsBeforeDrawing(plantsData, false))
            {
                EASApplicationContext.Instance.StatusModel.Error(Properties.Resources.InvalidPlant);
                viewModel.Model.RecorderModel.ChartsEnable = false;
                return;
            }

            if (!dataOnly)
            {
                ChartData velData = viewModel.Model.RecorderModel.DispData.ChartDataList[0];
                // On a Bode chart the magnitude and phase titles are picked by plot type, and a
                // plot type not listed in the switch keeps the previous titles. Otherwise only
                // chart 0 is retitled, as a velocity Nichols chart.
                if (viewModel.Model.BodeChart)
                {
                    ChartData phaseData = viewModel.Model.RecorderModel.DispData.ChartDataList[1];
                    switch (viewModel.Model.PlotType)
                    {
                        case VelocityPositionPlotType.VelocityControllerAndFilters:
                            velData.ChartPersistent.Name = GetChartName(Properties.Resources.VelControllerAndFiltersMagnitude, viewModel.IsGantryPage);
                            phaseData.ChartPersistent.Name = GetChartName(Properties.Resources.VelControllerAndFiltersPhase, viewModel.IsGantryPage);
                            break;
                        case VelocityPositionPlotType.VelocityController:
                            velData.ChartPersistent.Name = GetChartName(Properties.Resources.VelocityControllerMagnitude, viewModel.IsGantryPage);
                            phaseData.ChartPersistent.Name = GetChartName(Properties.Resources.VelocityControllerPhase, viewModel.IsGantryPage);
                            break;
                        case VelocityPositionPlotType.VelocityFilters:
                            velData.ChartPersistent.Name = GetChartName(Properties.Resources.VelocityFiltersMagnitude, viewModel.IsGantryPage);
                            phaseData.ChartPersistent.Name = GetChartName(Properties.Resources.VelocityFiltersPhase, viewModel.IsGantryPage);
                            break;
                        case VelocityPositionPlotType.VelocityFeedbackFilters:
                            velData.ChartPersistent.Name = GetChartName(Properties.Resources.VelocityFeedbackFiltersMagnitude, viewModel.IsGantryPage);
                            phaseData.ChartPersistent.Name = GetChartName(Properties.Resources.VelocityFeedbackFiltersPhase, viewModel.IsGantryPage);
                            break;
                        case VelocityPositionPlotType.VelocityFilter1:
                            velData.ChartPersistent.Name = GetChartName(Properties.Resources.VelocityFilter1Magnitude, viewModel.IsGantryPage);
                            phaseData.ChartPersistent.Name = GetChartName(Properties.Resources.VelocityFilter1Phase, viewModel.IsGantryPage);
                            break;
                        case VelocityPositionPlotType.VelocityFilter2:
                            velData.ChartPersistent.Name = GetChartName(Properties.Resources.VelocityFilter2Magnitude, viewModel.IsGantryPage);
                            phaseData.ChartPersistent.Name = GetChartName(Properties.Resources.VelocityFilter2Phase, viewModel.IsGantryPage);
                            break;
                        case VelocityPositionPlotType.VelocityFilter3:
                            velData.ChartPersistent.Name = GetChartName(Properties.Resources.VelocityFilter3Magnitude, viewModel.IsGantryPage);
                            phaseData.ChartPersistent.Name = GetChartName(Properties.Resources.VelocityFilter3Phase, viewModel.IsGantryPage);
                            break;
                        case VelocityPositionPlotType.VelocityFilter4:
                            velData.ChartPersistent.Name = GetChartName(Properties.Resources.VelocityFilter4Magnitude, viewModel.IsGantryPage);
                            phaseData.ChartPersistent.Name = GetChartName(Properties.Resources.VelocityFilter4Phase, viewModel.IsGantryPage);
                            break;
                        case VelocityPositionPlotType.VelocityScheduledFilter1:
                            velData.ChartPersistent.Name = GetChartName(Properties.Resources.VelocityScheduledFilter1Magnitude, viewModel.IsGantryPage);
                            phaseData.ChartPersistent.Name = GetChartName(Properties.Resources.VelocityScheduledFilter1Phase, viewModel.IsGantryPage);
                            break;
                        case VelocityPositionPlotType.VelocityScheduledFilter2:
                            velData.ChartPersistent.Name = GetChartName(Properties.Resources.VelocityScheduledFilter2Magnitude, viewModel.IsGantryPage);
                            phaseData.ChartPersistent.Name = GetChartName(Properties.Resources.VelocityScheduledFilter2Phase, viewModel.IsGantryPage);
                            break;
                        case VelocityPositionPlotType.VelocityFeedbackFilter1:
                            velData.ChartPersistent.Name = GetChartName(Properties.Resources.VelocityFeedbackFilter1Magnitude, viewModel.IsGantryPage);
                            phaseData.ChartPersistent.Name = GetChartName(Properties.Resources.VelocityFeedbackFilter1Phase, viewModel.IsGantryPage);
                            break;
                        case VelocityPositionPlotType.VelocityFeedbackFilter2:
                            velData.ChartPersistent.Name = GetChartName(Properties.Resources.VelocityFeedbackFilter2Magnitude, viewModel.IsGantryPage);
                            phaseData.ChartPersistent.Name = GetChartName(Properties.Resources.VelocityFeedbackFilter2Phase, viewModel.IsGantryPage);
                            break;
                    }
                }
                else
                    velData.ChartPersistent.Name = GetChartName(Properties.Resources.VelocityNichols, viewModel.IsGantryPage);
            }

            // Bode drawing reads Resp (isVelocity=true) and never dots any curve here, since
            // isVerificationPage is false.
            if (viewModel.Model.BodeChart)
            {
                RefreshVelocityPositionLoopBodeChart(plants,
                    plantsData,
                    viewModel.Model.RecorderModel,
                    true,
                    dataOnly,
                    isVerificationPage: false);
            }
            else
            {
                // The restricted area is requested only when PlotType equals VelocityOpenLoop, and
                // the view is never treated as a verification page.
                RefreshVelocityPositionLoopNicholsChart(viewModel.Model.RecorderModel,
                    plants,
                    plantsData,
                    viewModel.Model.PlotType == VelocityPositionPlotType.VelocityOpenLoop,
                    true,
                    dataOnly,
                    viewModel.Model.PositionGainMargin,
                    viewModel.Model.PositionPhaseMargin,
                    isVerificationPage: false);
            }

            viewModel.Model.RecorderModel.ChartsEnable = true;
        }

        /// <summary>
        /// Draws the position open-loop or closed-loop response. Here plants split on Calculate
        /// rather than Combine. The non-Calculate plants go first to A25_M1 with the velocity
        /// controller, then, wrapped one by one in PositionPlantIdentClass, to A26_M1 with the
        /// position controller. Failures in these stages go to ErrorDispatchingService with a
        /// message key and return without changing ChartsEnable. Only a failed verification
        /// disables the charts.
        /// </summary>
        public static void RefreshPositionLoopChart(RecorderToolModel recorderModel, List<VelocityPlantIdentWrapper> plants, bool bodeChart, VelocityPositionPlotType plotType, VelocityControllerClass velController, PositionControllerClass posController, int schedulingIndex, int posGainMargin, int posPhaseMargin, bool isVerification, bool isGantry, bool dataOnly, bool showTargetName = false)
        {
            if (plants == null)
                plants = new List<VelocityPlantIdentWrapper>();
            List<VelocityPlantIdentClass> plantsData = plants.AsEnumerable().Select(x => x.Data).ToList();
            List<VelocityPlantIdentClass> plantsIdentifiedOrMeasured = plantsData.Where(x => x.IdentType != VelocityAndPositionLoopTunerPlantIdentMethods.Calculate).ToList();
            List<VelocityPlantIdentClass> plantsCalculated = plantsData.Where(x => x.IdentType == VelocityAndPositionLoopTunerPlantIdentMethods.Calculate).ToList();

            int err = 0;

            if (plantsIdentifiedOrMeasured.Count > 0)
            {
                // An exception from A25_M1 is not caught here and reaches the caller. A nonzero
                // err reports PreparePosPlants and returns before A26_M1 and any drawing.
                A25.A25_M1(velController, plantsIdentifiedOrMeasured, schedulingIndex, ref err);
                if (err != 0)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.HandledError, true, "PreparePosPlants");
                    return;
                }
                try
                {
                    // The PositionPlantIdentClass list is built fresh for this call and not kept.
                    // Drawing below works from plantsData taken again from the wrappers.
                    List<PositionPlantIdentClass> posPlantsData = plantsIdentifiedOrMeasured.Select(x => new PositionPlantIdentClass(x)).ToList();
                    A26.A26_M1(posPlantsData, posController, plotType.Convert(), schedulingIndex);
                    // err is reset after a successful call, so only an exception from A26_M1 makes
                    // this stage fail.
                    err = 0;
                }
                catch
                {
                    err = -1;
                }
                if (err != 0)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.HandledError, true, "PositionSystemCacl");
                    return;
                }
            }
            // Calculate plants go to A22_M1 with true, and only for PositionOpenLoop. An exception
            // there reports PositionSystemCacl and returns.
            if (plantsCalculated.Count > 0 && plotType == VelocityPositionPlotType.PositionOpenLoop)
            {
                try
                {
                    A22.A22_M1(plantsCalculated, true);
                }
                catch
                {
                    err = -2;
                }
                if (err != 0)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.HandledError, true, "PositionSystemCacl");
                    return;
                }
            }
            // Drawing reads plantsData taken again from the wrappers, so it stays index-aligned
            // with plants.
            plantsData = plants.AsEnumerable().Select(x => x.Data).ToList();
            // isPosition=true also checks RespPosition magnitude and phase, which the position
            // drawing reads.
            if (!VerifyPlantsBeforeDrawing(plantsData, isPosition: true))
            {
                EASApplicationContext.Instance.StatusModel.Error(Properties.Resources.InvalidPlant);
                recorderModel.ChartsEnable = false;
                return;
            }

            if (!dataOnly)
            {
                ChartData posOpenLoopMagData = recorderModel.DispData.ChartDataList[0];
                ChartData posOpenLoopPhaseData = recorderModel.DispData.ChartDataList[1];

                switch (plotType)
                {
                    case VelocityPositionPlotType.PositionOpenLoop:
                        if (bodeChart)
                        {
                            posOpenLoopMagData.ChartPersistent.Name = GetChartName(Properties.Resources.PositionOpenLoopMagnitude, isGantry);
                            posOpenLoopPhaseData.ChartPersistent.Name = GetChartName(Properties.Resources.PositionOpenLoopPhase, isGantry);
                        }
                        else
                            posOpenLoopMagData.ChartPersistent.Name = GetChartName(Properties.Resources.PositionNichols, isGantry);
                        break;
                    default:
                        posOpenLoopMagData.ChartPersistent.Name = GetChartName(Properties.Resources.PositionClosedLoopMagnitude, isGantry);
                        posOpenLoopPhaseData.ChartPersistent.Name = GetChartName(Properties.Resources.PositionClosedLoopPhase, isGantry);
                        break;
                }

                // With showTargetName set and a target selected, both titles get a colon and the
                // target name appended. For example, title T for a target named Axis1 becomes
                // T:Axis1.
                if (showTargetName && recorderModel.SelectedTarget != null)
                {
                    posOpenLoopMagData.ChartPersistent.Name += ":" + recorderModel.SelectedTarget.Name;
                    posOpenLoopPhaseData.ChartPersistent.Name += ":" + recorderModel.SelectedTarget.Name;
                }
            }
            // Bode drawing reads RespPosition (isVelocity=false). The Nichols chart, with the
            // region from posGainMargin and posPhaseMargin, is drawn only for PositionOpenLoop.
            if (bodeChart)
                RefreshVelocityPositionLoopBodeChart(plants, plantsData, recorderModel, false, dataOnly, isVerificationPage: isVerification);
            else if (plotType == VelocityPositionPlotType.PositionOpenLoop)
            {
                RefreshVelocityPositionLoopNicholsChart(recorderModel, plants, plantsData, true, false, dataOnly, posGainMargin, posPhaseMargin, isVerification);
            }
            recorderModel.ChartsEnable = true;
        }

        /// <summary>
        /// Builds the same kind of synthetic plant as the velocity controller chart, but with the
        /// position controller's sample time and frequency grid. It passes the plant to A25_M1 with
        /// the velocity controller, then, wrapped as PositionPlantIdentClass, to A26_M1 with the
        /// position controller. No clone is made: plantData is the same object in plants and in
        /// plantsData.
        /// </summary>
        public static void RefreshPositionControllerOrFilterChart(VelocityPositionBaseVM viewModel, bool dataOnly)
        {
            List<VelocityPlantIdentWrapper> plants = new List<VelocityPlantIdentWrapper>();
            SingleAxisTargetModel target = viewModel.ToolModel.SelectedTarget as SingleAxisTargetModel;
            if (target == null)
                return;
            bool isDualLoop = target.GetValueOfParamAsInteger("CA[45]", false) != target.GetValueOfParamAsInteger("CA[46]", false);

            // As in the velocity version, the grid capacity comes from the velocity controller
            // maker settings.
            int arrayCap = EASApplicationContext.Instance.DefaultSettingsModel.TuningWizardToolSettings.VelocityControllerMakerSettings.VelocityControllerFrequencyArrayCapacity;

            System.Windows.Media.Color color = default(System.Windows.Media.Color);
            string name = VelocityPlantIdentWrapper.PreparePlantName(new List<string>(), out color, null, null, false, false);
            VelocityPlantIdentClass plantData = new VelocityPlantIdentClass()
            {
                IdentType = (VelocityAndPositionLoopTunerPlantIdentMethods)(-1),
                SampleTime = viewModel.Model.PositionController.SampleTime,
                DualLoop = isDualLoop
            };
            plants.Add(new VelocityPlantIdentWrapper(name, plantData, color, true));

            // The grid's second argument here is 0.8 of the position controller's Nyquist
            // frequency. For SampleTimeSec = 0.0002 that is 0.8 / 0.0004 = 2000.
            double[] freqArray = VelocityControllerMaker.FrequencyArrayGenerator(1, 0.8 / (2 * viewModel.Model.PositionController.SampleTimeSec), arrayCap);
            foreach (double frequency in freqArray)
            {
                plantData.PlantResponse.Add(frequency, new VelPlantFreqResponse());
            }


            int err = 0;
            PositionControllerClass pc = viewModel.Model.PositionController;

            List<VelocityPlantIdentClass> plantsData = new List<VelocityPlantIdentClass>();
            plantsData.Add(plantData);
            // A nonzero err reports PreparePosPlants and returns before drawing, leaving
            // ChartsEnable unchanged. An exception from this call is not caught here.
            A25.A25_M1(viewModel.Model.VelocityController, plantsData, viewModel.Model.GetSchedulingIndex(), ref err);
            if (err != 0)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.HandledError, true, "PreparePosPlants");
                return;
            }
            // An exception from A26_M1 sets err, so the err check after it reports the failure.
            try
            {
                A26.A26_M1(plantsData.Select(x => new PositionPlantIdentClass(x)).ToList(), pc, viewModel.Model.PlotType.Convert(), viewModel.Model.GetSchedulingIndex());
            }
            catch
            {
                err = -1;
            }
            if (err != 0)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.HandledError, true, "PositionSystemCacl");
                return;
            }

            // RespPosition is verified too, since the drawing below uses isVelocity=false.
            if (!VerifyPlantsBeforeDrawing(plantsData, isPosition: true))
            {
                EASApplicationContext.Instance.StatusModel.Error(Properties.Resources.InvalidPlant);
                viewModel.Model.RecorderModel.ChartsEnable = false;
                return;
            }

            if (!dataOnly)
            {
                ChartData posData = viewModel.Model.RecorderModel.DispData.ChartDataList[0];
                // On a Bode chart, position plot types not listed in the switch keep their
                // previous titles.
                if (viewModel.Model.BodeChart)
                {
                    ChartData phaseData = viewModel.Model.RecorderModel.DispData.ChartDataList[1];
                    switch (viewModel.Model.PlotType)
                    {
                        case VelocityPositionPlotType.PositionControllerAndFilters:
                            posData.ChartPersistent.Name = GetChartName(Properties.Resources.PosControllerAndFiltersMagnitude, viewModel.IsGantryPage);
                            phaseData.ChartPersistent.Name = GetChartName(Properties.Resources.PosControllerAndFiltersPhase, viewModel.IsGantryPage);
                            break;
                        case VelocityPositionPlotType.PositionFilters:
                            posData.ChartPersistent.Name = GetChartName(Properties.Resources.PositionFiltersMagnitude, viewModel.IsGantryPage);
                            phaseData.ChartPersistent.Name = GetChartName(Properties.Resources.PositionFiltersPhase, viewModel.IsGantryPage);
                            break;
                        case VelocityPositionPlotType.PositionFilter1:
                            posData.ChartPersistent.Name = GetChartName(Properties.Resources.PositionFilter1Magnitude, viewModel.IsGantryPage);
                            phaseData.ChartPersistent.Name = GetChartName(Properties.Resources.PositionFilter1Phase, viewModel.IsGantryPage);
                            break;
                        case VelocityPositionPlotType.PositionFilter2:
                            posData.ChartPersistent.Name = GetChartName(Properties.Resources.PositionFilter2Magnitude, viewModel.IsGantryPage);
                            phaseData.ChartPersistent.Name = GetChartName(Properties.Resources.PositionFilter2Phase, viewModel.IsGantryPage);
                            break;
                        case VelocityPositionPlotType.PositionScheduledFilter1:
                            posData.ChartPersistent.Name = GetChartName(Properties.Resources.PositionScheduledFilter1Magnitude, viewModel.IsGantryPage);
                            phaseData.ChartPersistent.Name = GetChartName(Properties.Resources.PositionScheduledFilter1Phase, viewModel.IsGantryPage);
                            break;
                    }
                }
                else
                    posData.ChartPersistent.Name = GetChartName(Properties.Resources.PositionNichols, viewModel.IsGantryPage);
            }

            // isVerificationPage takes its default of false, and isVelocity=false makes the helper
            // read RespPosition.
            if (viewModel.Model.BodeChart)
            {
                RefreshVelocityPositionLoopBodeChart(plants,
                    plantsData,
                    viewModel.Model.RecorderModel,
                    false,
                    dataOnly);
            }
            else
            {
                // The restricted area is requested only when PlotType equals PositionOpenLoop, and
                // isVerificationPage is passed false.
                RefreshVelocityPositionLoopNicholsChart(viewModel.Model.RecorderModel,
                    plants,
                    plantsData,
                    viewModel.Model.PlotType == VelocityPositionPlotType.PositionOpenLoop,
                    false,
                    dataOnly,
                    viewModel.Model.PositionGainMargin,
                    viewModel.Model.PositionPhaseMargin,
                    false);
            }

            viewModel.Model.RecorderModel.ChartsEnable = true;
        }

        /// <summary>
        /// Draws raw plant responses with no controller step in between. Verification runs only for
        /// a non-empty list and checks RespPosition when isVelocity is false. Only Bode charts are
        /// drawn, so with bodeChart false the method just enables the charts. plants is read at
        /// once, so it must not be null.
        /// </summary>
        public static void RefreshVelocityPlantsChart(RecorderToolModel recorderModel, List<VelocityPlantIdentWrapper> plants, bool bodeChart, bool isVelocity, bool dataOnly, bool showAmplitude, bool isGantry, bool showTargetName = false)
        {
            List<VelocityPlantIdentClass> plantsData = plants.AsEnumerable().Select(x => x.Data).ToList();
            if (plants.Count > 0 && !VerifyPlantsBeforeDrawing(plantsData, !isVelocity))
            {
                EASApplicationContext.Instance.StatusModel.Error(Properties.Resources.InvalidPlant);
                recorderModel.ChartsEnable = false;
                return;
            }

            if (bodeChart)
            {
                // Slot 2 holds the amplitude chart. It is titled only for velocity plants when
                // showAmplitude is set.
                ChartData magnitudeData = recorderModel.DispData.ChartDataList[0];
                ChartData phaseData = recorderModel.DispData.ChartDataList[1];
                ChartData amplitudeData = recorderModel.DispData.ChartDataList[2];

                if (isVelocity)
                {
                    magnitudeData.ChartPersistent.Name = GetChartName(Properties.Resources.VelocityPlantMagnitude, isGantry);
                    phaseData.ChartPersistent.Name = GetChartName(Properties.Resources.VelocityPlantPhase, isGantry);
                    if (showAmplitude)
                        amplitudeData.ChartPersistent.Name = GetChartName(Properties.Resources.VelocityPlantAmplitude, isGantry);
                }
                else
                {
                    magnitudeData.ChartPersistent.Name = GetChartName(Properties.Resources.PositionPlantMagnitude, isGantry);
                    phaseData.ChartPersistent.Name = GetChartName(Properties.Resources.PositionPlantPhase, isGantry);
                }

                // The target name is appended to the amplitude title only when that title was set,
                // which requires showAmplitude.
                if (showTargetName && recorderModel.SelectedTarget != null)
                {
                    magnitudeData.ChartPersistent.Name += ":" + recorderModel.SelectedTarget.Name;
                    phaseData.ChartPersistent.Name += ":" + recorderModel.SelectedTarget.Name;
                    if (showAmplitude)
                        amplitudeData.ChartPersistent.Name += ":" + recorderModel.SelectedTarget.Name;
                }

                // Titles are set here even with dataOnly, unlike the loop charts. The helper then
                // either resets the Bode layout or removes signals of plants no longer in the
                // list.
                RefreshVelocityPositionLoopBodeChart(plants, plantsData, recorderModel, isVelocity, dataOnly, showAmplitude: showAmplitude);
            }
            recorderModel.ChartsEnable = true;
        }

        /// <summary>
        /// Fetches the selected plants of the model's relevant types from the tuner parameters
        /// model. It passes the non-Calculate ones to A25_M1 with the velocity controller and draws
        /// Bode magnitude and phase for all of them. The returned count, not the list length,
        /// decides whether verification runs.
        /// </summary>
        public static void RefreshPositionPlantsChart(VelocityPositionBaseVM viewModel, bool isVelocity, bool dataOnly, bool showAmplitude)
        {
            List<VelocityPlantIdentWrapper> plantsClones;
            int selectedPlantsCount = viewModel.TunerToolModel.ParamsModel.GetSelectedVelocityPlants(out plantsClones, viewModel.Model.RelevantPlantTypes);
            List<VelocityPlantIdentClass> plantsData = plantsClones.AsEnumerable().Select(x => x.Data).ToList();

            int err = 0;

            List<VelocityPlantIdentClass> plantsIdentifiedOrMeasured = plantsData.Where(x => x.IdentType != VelocityAndPositionLoopTunerPlantIdentMethods.Calculate).ToList();
            if (plantsIdentifiedOrMeasured.Count > 0)
            {
                // A nonzero err reports PreparePosPlants and returns without touching
                // ChartsEnable. Calculate plants skip this call and are drawn from their stored
                // responses.
                A25.A25_M1(viewModel.Model.VelocityController, plantsIdentifiedOrMeasured, viewModel.Model.GetSchedulingIndex(), ref err);
                if (err != 0)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.HandledError, true, "PreparePosPlants");
                    return;
                }
            }

            plantsData = plantsClones.AsEnumerable().Select(x => x.Data).ToList();
            if (selectedPlantsCount > 0 && !VerifyPlantsBeforeDrawing(plantsData, !isVelocity))
            {
                EASApplicationContext.Instance.StatusModel.Error(Properties.Resources.InvalidPlant);
                viewModel.Model.RecorderModel.ChartsEnable = false;
                return;
            }

            // As in RefreshVelocityPlantsChart, a Nichols setting draws nothing and the method
            // only enables the charts.
            if (viewModel.Model.BodeChart)
            {
                ChartData magnitudeData = viewModel.Model.RecorderModel.DispData.ChartDataList[0];
                ChartData phaseData = viewModel.Model.RecorderModel.DispData.ChartDataList[1];

                if (isVelocity)
                {
                    magnitudeData.ChartPersistent.Name = GetChartName(Properties.Resources.VelocityPlantMagnitude, viewModel.IsGantryPage);
                    phaseData.ChartPersistent.Name = GetChartName(Properties.Resources.VelocityPlantPhase, viewModel.IsGantryPage);
                    if (showAmplitude)
                        viewModel.Model.RecorderModel.DispData.ChartDataList[2].ChartPersistent.Name = GetChartName(Properties.Resources.VelocityPlantAmplitude, viewModel.IsGantryPage);
                }
                else
                {
                    magnitudeData.ChartPersistent.Name = GetChartName(Properties.Resources.PositionPlantMagnitude, viewModel.IsGantryPage);
                    phaseData.ChartPersistent.Name = GetChartName(Properties.Resources.PositionPlantPhase, viewModel.IsGantryPage);
                }

                // plantsClones and plantsData line up by index, which the Bode helper relies on
                // when it walks them together.
                RefreshVelocityPositionLoopBodeChart(plantsClones,
                        plantsData,
                        viewModel.Model.RecorderModel,
                        isVelocity,
                        dataOnly,
                        showAmplitude: showAmplitude);
            }
            viewModel.Model.RecorderModel.ChartsEnable = true;
        }

        /// <summary>
        /// Draws the VelPos responses of cloned selected plants through PrepareVelPosBodePlant,
        /// which always rebuilds a Bode layout. Verification includes RespPosition and runs only
        /// when at least one plant was selected.
        /// </summary>
        public static void RefreshVelPosChart(VelocityPositionBaseVM viewModel, bool isGantry)
        {
            List<VelocityPlantIdentWrapper> plantClones;
            int selectedPlantsCount = viewModel.TunerToolModel.ParamsModel.CloneSelectedVelocityPlants(out plantClones, viewModel.Model.RelevantPlantTypes);
            List<VelocityPlantIdentClass> plantsData = plantClones.AsEnumerable().Select(x => x.Data).ToList();
            if (selectedPlantsCount > 0 && !VerifyPlantsBeforeDrawing(plantsData, true))
            {
                EASApplicationContext.Instance.StatusModel.Error(Properties.Resources.InvalidPlant);
                viewModel.Model.RecorderModel.ChartsEnable = false;
                return;
            }
            // The plot type decides which VelPos quantity is drawn; see PrepareVelPosPlantData for
            // the three cases.
            PrepareVelPosBodePlant(viewModel.Model.RecorderModel, plantClones, viewModel.Model.PlotType, isGantry);

            viewModel.Model.RecorderModel.ChartsEnable = true;
        }

        /// <summary>
        /// PID-equivalent form of RefreshPositionLoopChart. Non-Calculate plants go to a single
        /// A24_M1 call with both controllers, the converted plot type and the scheduling index,
        /// instead of the A25_M1 and A26_M1 pair. Calculate plants are passed to A22_M1 only for
        /// PosOpenLoopPIDEquivalent. Failures in either call report PositionSystemCacl and return,
        /// and a failed verification disables the charts.
        /// </summary>
        public static void RefreshPositionPIDEquivalentChart(RecorderToolModel recorderModel, List<VelocityPlantIdentWrapper> plants, bool bodeChart, VelocityPositionPlotType plotType, VelocityControllerClass velController, PositionControllerClass posController, int schedulingIndex, int posGainMargin, int posPhaseMargin, bool isVerification, bool isGantry, bool dataOnly, bool showTargetName = false)
        {
            if (plants == null)
                plants = new List<VelocityPlantIdentWrapper>();
            List<VelocityPlantIdentClass> plantsData = plants.AsEnumerable().Select(x => x.Data).ToList();
            List<VelocityPlantIdentClass> plantsIdentifiedOrMeasured = plantsData.Where(x => x.IdentType != VelocityAndPositionLoopTunerPlantIdentMethods.Calculate).ToList();
            List<VelocityPlantIdentClass> plantsCalculated = plantsData.Where(x => x.IdentType == VelocityAndPositionLoopTunerPlantIdentMethods.Calculate).ToList();
            int err = 0;

            if (plantsIdentifiedOrMeasured.Count > 0)
            {
                try
                {
                    A24.A24_M1(plantsIdentifiedOrMeasured, velController, posController, plotType.Convert(), schedulingIndex);
                    // err is reset after a successful call, so only an exception from A24_M1 fails
                    // this stage.
                    err = 0;
                }
                catch
                {
                    err = -1;
                }
                if (err != 0)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.HandledError, true, "PositionSystemCacl");
                    return;
                }
            }
            if (plantsCalculated.Count > 0 && plotType == VelocityPositionPlotType.PosOpenLoopPIDEquivalent)
            {
                try
                {
                    A22.A22_M1(plantsCalculated, true);
                }

                catch
                {
                    err = -2;
                }
                if (err != 0)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.HandledError, true, "PositionSystemCacl");
                    return;
                }
            }
            // The list is rebuilt from the wrappers so it stays aligned with plants for drawing.
            plantsData = plants.AsEnumerable().Select(x => x.Data).ToList();
            if (!VerifyPlantsBeforeDrawing(plantsData, isPosition: true))
            {
                EASApplicationContext.Instance.StatusModel.Error(Properties.Resources.InvalidPlant);
                recorderModel.ChartsEnable = false;
                return;
            }

            if (!dataOnly)
            {
                ChartData posOpenLoopMagData = recorderModel.DispData.ChartDataList[0];
                ChartData posOpenLoopPhaseData = recorderModel.DispData.ChartDataList[1];
                // PosOpenLoopPIDEquivalent gets open-loop Bode titles or a Nichols title. Every
                // other plot type gets the closed-loop PID titles.
                switch (plotType)
                {
                    case VelocityPositionPlotType.PosOpenLoopPIDEquivalent:
                        if (bodeChart)
                        {
                            posOpenLoopMagData.ChartPersistent.Name = GetChartName(Properties.Resources.PositionOpenLoopPIDMagnitude, isGantry);
                            posOpenLoopPhaseData.ChartPersistent.Name = GetChartName(Properties.Resources.PositionOpenLoopPIDPhase, isGantry);
                        }
                        else
                            posOpenLoopMagData.ChartPersistent.Name = GetChartName(Properties.Resources.PositionPIDNichols, isGantry);
                        break;
                    default:
                        posOpenLoopMagData.ChartPersistent.Name = GetChartName(Properties.Resources.PositionClosedLoopPIDMagnitude, isGantry);
                        posOpenLoopPhaseData.ChartPersistent.Name = GetChartName(Properties.Resources.PositionClosedLoopPIDPhase, isGantry);
                        break;
                }

                if (showTargetName && recorderModel.SelectedTarget != null)
                {
                    posOpenLoopMagData.ChartPersistent.Name += ":" + recorderModel.SelectedTarget.Name;
                    posOpenLoopPhaseData.ChartPersistent.Name += ":" + recorderModel.SelectedTarget.Name;
                }
            }
            // The Nichols chart with the region from posGainMargin and posPhaseMargin is drawn
            // only for PosOpenLoopPIDEquivalent, and Bode drawing reads RespPosition.
            if (bodeChart)
                RefreshVelocityPositionLoopBodeChart(plants, plantsData, recorderModel, false, dataOnly, isVerificationPage: isVerification);
            else if (plotType == VelocityPositionPlotType.PosOpenLoopPIDEquivalent)
            {
                RefreshVelocityPositionLoopNicholsChart(recorderModel, plants, plantsData, true, false, dataOnly, posGainMargin, posPhaseMargin, isVerification);
            }

            recorderModel.ChartsEnable = true;
        }

        /// <summary>
        /// Synthetic-plant form for the PID-equivalent controller views. One empty plant on a grid
        /// up to 0.8 of the position controller's Nyquist frequency is passed to A24_M1 with both
        /// controllers, then verified and drawn. Nothing happens without a SingleAxisTargetModel
        /// target.
        /// </summary>
        public static void RefreshPositionPIDEquivalentControllerChart(VelocityPositionBaseVM viewModel, bool dataOnly)
        {
            List<VelocityPlantIdentWrapper> plants = new List<VelocityPlantIdentWrapper>();
            SingleAxisTargetModel target = viewModel.ToolModel.SelectedTarget as SingleAxisTargetModel;
            if (target == null)
                return;
            bool isDualLoop = target.GetValueOfParamAsInteger("CA[45]", false) != target.GetValueOfParamAsInteger("CA[46]", false);

            int arrayCap = EASApplicationContext.Instance.DefaultSettingsModel.TuningWizardToolSettings.VelocityControllerMakerSettings.VelocityControllerFrequencyArrayCapacity;

            System.Windows.Media.Color color = default(System.Windows.Media.Color);
            string name = VelocityPlantIdentWrapper.PreparePlantName(new List<string>(), out color, null, null, false, false);
            VelocityPlantIdentClass plantData = new VelocityPlantIdentClass()
            {
                IdentType = (VelocityAndPositionLoopTunerPlantIdentMethods)(-1),
                SampleTime = viewModel.Model.PositionController.SampleTime,
                DualLoop = isDualLoop
            };
            plants.Add(new VelocityPlantIdentWrapper(name, plantData, color, true));

            // For SampleTimeSec = 0.0005 the grid's second argument is 0.8 / 0.001 = 800.
            double[] freqArray = VelocityControllerMaker.FrequencyArrayGenerator(1, 0.8 / (2 * viewModel.Model.PositionController.SampleTimeSec), arrayCap);
            foreach (double frequency in freqArray)
            {
                plantData.PlantResponse.Add(frequency, new VelPlantFreqResponse());
            }

            int err = 0;
            List<VelocityPlantIdentClass> plantsData = new List<VelocityPlantIdentClass>();
            plantsData.Add(plantData);
            try
            {
                // err is reset after a successful call, so only an exception reports
                // PositionSystemCacl and leaves the charts as they were.
                A24.A24_M1(plantsData, viewModel.Model.VelocityController, viewModel.Model.PositionController, viewModel.Model.PlotType.Convert(), viewModel.Model.GetSchedulingIndex());
                err = 0;
            }
            catch
            {
                err = -1;
            }
            if (err != 0)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.HandledError, true, "PositionSystemCacl");
                return;
            }

            if (!VerifyPlantsBeforeDrawing(plantsData, isPosition: true))
            {
                EASApplicationContext.Instance.StatusModel.Error(Properties.Resources.InvalidPlant);
                viewModel.Model.RecorderModel.ChartsEnable = false;
                return;
            }

            if (!dataOnly)
            {
                ChartData posData = viewModel.Model.RecorderModel.DispData.ChartDataList[0];
                if (viewModel.Model.BodeChart)
                {
                    ChartData phaseData = viewModel.Model.RecorderModel.DispData.ChartDataList[1];
                    // Only the two PID-equivalent controller plot types set Bode titles; any other
                    // type keeps the previous ones.
                    switch (viewModel.Model.PlotType)
                    {
                        case VelocityPositionPlotType.PosPIDEquivalentController:
                            posData.ChartPersistent.Name = GetChartName(Properties.Resources.PosPIDEquivalentControllerMagnitude, viewModel.IsGantryPage);
                            phaseData.ChartPersistent.Name = GetChartName(Properties.Resources.PosPIDEquivalentControllerPhase, viewModel.IsGantryPage);
                            break;
                        case VelocityPositionPlotType.PosPIDEquivalentControllerAndFilters:
                            posData.ChartPersistent.Name = GetChartName(Properties.Resources.PosPIDEquivalentControllerAndFiltersMagnitude, viewModel.IsGantryPage);
                            phaseData.ChartPersistent.Name = GetChartName(Properties.Resources.PosPIDEquivalentControllerAndFiltersPhase, viewModel.IsGantryPage);
                            break;
                    }
                }
                else
                    posData.ChartPersistent.Name = GetChartName(Properties.Resources.PositionNichols, viewModel.IsGantryPage);
            }
            if (viewModel.Model.BodeChart)
            {
                RefreshVelocityPositionLoopBodeChart(plants,
                    plantsData,
                    viewModel.Model.RecorderModel,
                    false,
                    dataOnly);
            }
            else
            {
                // isVelocity=false, so RespPosition is drawn; the restricted area depends on
                // PlotType equalling PositionOpenLoop.
                RefreshVelocityPositionLoopNicholsChart(viewModel.Model.RecorderModel,
                    plants,
                    plantsData,
                    viewModel.Model.PlotType == VelocityPositionPlotType.PositionOpenLoop,
                    false,
                    dataOnly,
                    viewModel.Model.PositionGainMargin,
                    viewModel.Model.PositionPhaseMargin,
                    false);
            }
            viewModel.Model.RecorderModel.ChartsEnable = true;
        }


        /// <summary>
        /// Adds one magnitude and one phase signal per plant, plus an amplitude signal when
        /// showAmplitude is set, then recomputes chart limits. plants and plantsData are walked in
        /// step by index, so plantsData needs at least as many entries as plants. The wrapper gives
        /// each signal its identity and color, and plantsData gives the numbers. isVelocity chooses
        /// Resp or RespPosition.
        /// </summary>
        public static void RefreshVelocityPositionLoopBodeChart(List<VelocityPlantIdentWrapper> plants,
            List<VelocityPlantIdentClass> plantsData,
            RecorderToolModel recorderModel,
            bool isVelocity,
            bool dataOnly,
            bool isVerificationPage = false,
            bool showAmplitude = false)
        {

            // All three slots are read even when amplitude is not shown, so ChartDataList must
            // hold at least three charts.
            ChartData magData = recorderModel.DispData.ChartDataList[0];
            ChartData phaseData = recorderModel.DispData.ChartDataList[1];
            ChartData amplitudeData = recorderModel.DispData.ChartDataList[2];

            // A full refresh resets the Bode layout. A data-only refresh keeps the layout, removes
            // from all three charts the signals of plants no longer in plants, and sets amplitude
            // visibility directly.
            if (!dataOnly)
            {
                ChartingHelper.SetBodeCharting(recorderModel, showAmplitude);
            }
            else
            {
                List<BasePlantWrapper> data = plants.Select(x => (BasePlantWrapper)x).ToList();
                ChartingHelper.RemoveExtraSignalsFromChart(magData, data);
                ChartingHelper.RemoveExtraSignalsFromChart(phaseData, data);
                ChartingHelper.RemoveExtraSignalsFromChart(amplitudeData, data);

                amplitudeData.ChartVolatile.Visible = showAmplitude;
            }

            if (plants != null)
            {
                int idx = 0;
                foreach (VelocityPlantIdentWrapper curPlant in plants)
                {
                    VelocityPlantIdentClass curPlantData = plantsData[idx++];

                    // Plants with PlantSize 0 add no signal to any chart.
                    if (curPlantData.PlantSize > 0)
                    {
                        double[] freq = new double[curPlantData.PlantSize];

                        // Only the first PlantSize keys are copied, and Array.Copy throws if there
                        // are fewer keys than PlantSize.
                        Array.Copy(curPlantData.PlantResponse.Keys.AsEnumerable().Select(x => x.F).ToArray(), freq, curPlantData.PlantSize);

                        List<double> mag;
                        // Magnitude and phase take every response value, while freq has PlantSize
                        // entries, and both go to AddSignalToChart as they are.
                        if (isVelocity)
                            mag = curPlantData.PlantResponse.Values.AsEnumerable().Select(x => x.Resp.Magnitude).ToList();
                        else
                            mag = curPlantData.PlantResponse.Values.AsEnumerable().Select(x => ((VelPlantFreqResponse)x).RespPosition.Magnitude).ToList();

                        // On the verification page, plants of any type other than Combine or
                        // Calculate are drawn dotted, which sets them apart from combined or
                        // calculated curves.
                        bool isVerificationData = false;
                        if (isVerificationPage && curPlantData.IdentType != VelocityAndPositionLoopTunerPlantIdentMethods.Combine &&
                            curPlantData.IdentType != VelocityAndPositionLoopTunerPlantIdentMethods.Calculate)
                            isVerificationData = true;

                        //Show chart
                        ChartingHelper.AddSignalToChart(magData, (A23)curPlant, new List<double>(freq), mag, null, dataOnly, lineStyleDot: isVerificationData);

                        if (isVelocity)
                            mag = curPlantData.PlantResponse.Values.AsEnumerable().Select(x => x.Resp.Phase).ToList();
                        else
                            mag = curPlantData.PlantResponse.Values.AsEnumerable().Select(x => ((VelPlantFreqResponse)x).RespPosition.Phase).ToList();

                        ChartingHelper.AddSignalToChart(phaseData, (A23)curPlant, new List<double>(freq), mag, null, dataOnly, lineStyleDot: isVerificationData);

                        // Amplitude values come from FrequencyTable only at keys also found in
                        // freq, matched by exact double equality and in the table's key order, so
                        // the list can be shorter than freq. For example, freq {1,2,3} with table
                        // keys {2,3,5} gives two values.
                        if (showAmplitude)
                        {
                            mag = new List<double>();
                            foreach (var key2 in curPlant.FrequencyTable.Table.Keys)
                            {
                                if (freq.Contains(key2))
                                {
                                    mag.Add(curPlant.FrequencyTable.Table[key2]);
                                }
                            }
                            ChartingHelper.AddSignalToChart(amplitudeData, (A23)curPlant, new List<double>(freq), mag, null, dataOnly, lineStyleDot: false);
                        }
                    }
                }
            }
            // The phase chart is made visible on every call. Magnitude and phase limits take the
            // verification flag and display data into account, while amplitude limits do not.
            phaseData.ChartVolatile.Visible = true;
            ChartingHelper.SetChartDataLimits(magData, dataOnly, isVerificationPage, recorderModel.DispData);
            ChartingHelper.SetChartDataLimits(phaseData, dataOnly, isVerificationPage, recorderModel.DispData);
            ChartingHelper.SetChartDataLimits(amplitudeData, dataOnly, false);
        }

        /// <summary>
        /// Plots magnitude against phase for each plant on chart 0 after hiding and collapsing
        /// every other chart, passing the response frequencies along with each signal. When
        /// restrictedArea is set and at least one plant exists, a region whose points come back
        /// from A29_M1 is added as a virtual signal. A29_M1 is given gainMargin, phaseMargin and
        /// the complementary sensitivity setting.
        /// </summary>
        public static void RefreshVelocityPositionLoopNicholsChart(RecorderToolModel recorderModel, List<VelocityPlantIdentWrapper> plants, List<VelocityPlantIdentClass> plantsData,
            bool restrictedArea, bool isVelocity, bool dataOnly, int gainMargin, int phaseMargin, bool isVerificationPage = false)
        {
            //Hide the second Chart
            for (int i = 1; i < recorderModel.DispData.ChartDataList.Count; i++)
            {
                recorderModel.DispData.ChartDataList[i].ChartVolatile.Visible = false;
                recorderModel.DispData.ChartDataList[i].ChartVolatile.Expanded = false;
            }

            ChartData chartData = recorderModel.DispData.ChartDataList[0];

            // A full refresh resets the Nichols layout. A data-only refresh keeps it and only
            // removes signals of plants no longer in plants.
            if (!dataOnly)
            {
                ChartingHelper.SetNicholsCharting(recorderModel);
            }
            else
            {
                List<BasePlantWrapper> data = plants.Select(x => (BasePlantWrapper)x).ToList();
                ChartingHelper.RemoveExtraSignalsFromChart(chartData, data);
            }
            if (plants != null)
            {
                int idx = 0;
                foreach (VelocityPlantIdentWrapper curPlant in plants)
                {
                    // plantsData is indexed in step with plants, and idx advances at the end of
                    // each pass.
                    VelocityPlantIdentClass curPlantData = plantsData[idx];

                    double[] phase;
                    List<double> mag;
                    if (isVelocity)
                    {
                        // Phases are reduced with the C# % operator, which keeps the sign: 400
                        // gives 40, -370 gives -10 and -180 stays -180.
                        phase = curPlantData.PlantResponse.Values.AsEnumerable().Select(x => x.Resp.Phase % 360).ToArray();
                        mag = curPlantData.PlantResponse.Values.AsEnumerable().Select(x => x.Resp.Magnitude).ToList();
                    }
                    else
                    {
                        phase = curPlantData.PlantResponse.Values.AsEnumerable().Select(x => ((VelPlantFreqResponse)x).RespPosition.Phase % 360).ToArray();
                        mag = curPlantData.PlantResponse.Values.AsEnumerable().Select(x => ((VelPlantFreqResponse)x).RespPosition.Magnitude).ToList();
                    }

                    for (int j = 0; j < curPlantData.PlantSize; j++)
                        phase[j] = phase[j] % 360;

                    // As in the Bode helper, plants other than Combine or Calculate are dotted on
                    // a verification page.
                    bool isVerificationData = false;
                    if (isVerificationPage && curPlantData.IdentType != VelocityAndPositionLoopTunerPlantIdentMethods.Combine &&
                        curPlantData.IdentType != VelocityAndPositionLoopTunerPlantIdentMethods.Calculate)
                        isVerificationData = true;

                    // Phase goes in as the x series and magnitude as y, with the response
                    // frequencies passed alongside.
                    ChartingHelper.AddSignalToChart(chartData, (A23)curPlant, new List<double>(phase), mag, curPlantData.PlantResponse.Keys.AsEnumerable().Select(x => x.F).ToList(), dataOnly, lineStyleDot: isVerificationData);
                    idx++;
                }
            }
            double[] xP;
            if (restrictedArea && plants != null && plants.Count > 0)
            {
                // xP holds gainMargin twice and goes to A29_M1 with phaseMargin and complSens. The
                // two 1024-element buffers receive the points, and actualRestrictedDataSize
                // receives how many of them are valid.
                xP = new double[] { gainMargin, gainMargin };
                int actualRestrictedDataSize = 0;
                double[] restrictedArea1X = new double[1024],
                    restrictedArea1Y = new double[1024];

                int complSens;
                // The complementary sensitivity comes from the velocity or the position
                // loop-shaping settings, according to isVelocity.
                if (isVelocity)
                    complSens = EASApplicationContext.Instance.DefaultSettingsModel.TuningWizardToolSettings.LoopShapingVelocityControllerMakerSettings.ComplementarySensitivity;
                else
                    complSens = EASApplicationContext.Instance.DefaultSettingsModel.TuningWizardToolSettings.LoopShapingPositionControllerMakerSettings.ComplementarySensitivity;

                SyreLio.Tuner.A.A29.A29_M1(xP, phaseMargin,
                complSens, restrictedArea1X, restrictedArea1Y,
                ref actualRestrictedDataSize);
                // Only the first actualRestrictedDataSize entries of each buffer are charted, in
                // the fixed RGB color (242, 227, 38), and the signal is flagged virtual.
                ChartingHelper.AddSignalToChart(chartData, Properties.Resources.RestrictedAreaPlantName, Color.FromArgb(242, 227, 38), restrictedArea1Y.ToList().GetRange(0, actualRestrictedDataSize), restrictedArea1X.ToList().GetRange(0, actualRestrictedDataSize), dataOnly, virtualSignal: true);
            }
            // Limits for the Nichols chart are recomputed without the verification flag.
            ChartingHelper.SetChartDataLimits(chartData, dataOnly, false);
        }

        /// <summary>
        /// Resets the Bode layout without amplitude on every call and titles it by plot type. It
        /// then adds magnitude and phase signals built directly as SignalDisplayDataEx rather than
        /// through AddSignalToChart. Each plant's media color is copied channel by channel into a
        /// drawing Color. For plot types other than the three VelPos ones, titles stay as they were
        /// and the magnitude and phase arrays stay all zero.
        /// </summary>
        public static void PrepareVelPosBodePlant(RecorderToolModel recorderModel, List<VelocityPlantIdentWrapper> plants, VelocityPositionPlotType plotType, bool isGantry)
        {
            ChartData magData = recorderModel.DispData.ChartDataList[0];
            ChartData phaseData = recorderModel.DispData.ChartDataList[1];
            ChartingHelper.SetBodeCharting(recorderModel, false);
            switch (plotType)
            {
                case VelocityPositionPlotType.VelPosPlant:
                    magData.ChartPersistent.Name = GetChartName(Properties.Resources.VelPosPlantMagnitude, isGantry);
                    phaseData.ChartPersistent.Name = GetChartName(Properties.Resources.VelPosPlantPhase, isGantry);
                    break;
                case VelocityPositionPlotType.VelPosVelMotorPlant:
                    magData.ChartPersistent.Name = GetChartName(Properties.Resources.VelPosVelMotorPlantMagnitude, isGantry);
                    phaseData.ChartPersistent.Name = GetChartName(Properties.Resources.VelPosVelMotorPlantPhase, isGantry);
                    break;
                case VelocityPositionPlotType.VelPosICmdPlant:
                    magData.ChartPersistent.Name = GetChartName(Properties.Resources.VelPosICmdPlantMagnitude, isGantry);
                    phaseData.ChartPersistent.Name = GetChartName(Properties.Resources.VelPosICmdPlantPhase, isGantry);
                    break;
            }
            if (plants != null)
            {
                foreach (VelocityPlantIdentWrapper curVelPlant in plants)
                {
                    VelocityPlantIdentClass curPlantData = curVelPlant.Data;

                    // The three arrays are sized to PlantSize and filled by
                    // PrepareVelPosPlantData.
                    double[] freq = new double[curPlantData.PlantSize];
                    double[] mag = new double[curPlantData.PlantSize];
                    double[] phase = new double[curPlantData.PlantSize];
                    PrepareVelPosPlantData(curPlantData, plotType, freq, mag, phase);

                    SignalDisplayDataEx magSignal = new SignalDisplayDataEx();
                    magSignal.SignalData = new SignalData();

                    magSignal.Name = curVelPlant.Name;
                    magSignal.LineColor = Color.FromArgb(curVelPlant.Color.A,
                        curVelPlant.Color.R,
                        curVelPlant.Color.G,
                        curVelPlant.Color.B);
                    // GetRange(0, PlantSize) covers the whole array, so each signal gets exactly
                    // PlantSize points.
                    magSignal.SignalData.DataCollection.SetData(new List<double>(freq).GetRange(0, curPlantData.PlantSize),
                        new List<double>(mag).GetRange(0, curPlantData.PlantSize));
                    magData.SignalDisplayDataList.Add(magSignal);

                    SignalDisplayDataEx phaseSignal = new SignalDisplayDataEx();
                    phaseSignal.SignalData = new SignalData();
                    phaseSignal.Name = curVelPlant.Name;
                    phaseSignal.LineColor = Color.FromArgb(curVelPlant.Color.A,
                        curVelPlant.Color.R,
                        curVelPlant.Color.G,
                        curVelPlant.Color.B);
                    phaseSignal.SignalData.DataCollection.SetData(new List<double>(freq).GetRange(0, curPlantData.PlantSize),
                        new List<double>(phase).GetRange(0, curPlantData.PlantSize));
                    phaseData.SignalDisplayDataList.Add(phaseSignal);
                }
            }
            // Limits are recomputed with dataOnly and the verification flag both false.
            ChartingHelper.SetChartDataLimits(magData, false, false);
            ChartingHelper.SetChartDataLimits(phaseData, false, false);
        }

        /// <summary>
        /// Used to get specific color to be used on the chart for giver plant counter
        /// </summary>
        /// <param name="plantNo">Number of plant we check</param>
        /// <returns>Color for the plant</returns>
        public static Color GetColor(int plantNo)
        {
            // Colors repeat every four plants: plant 5 gives 5 % 4 = 1, which is Red. A remainder
            // of 3 gives Black, and so does a negative remainder from a negative plantNo (for
            // example -2).
            int no = plantNo % 4;
            switch (no)
            {
                case 0:
                    return Color.Green;
                case 1:
                    return Color.Red;
                case 2:
                    return Color.Blue;
                case 3:

                default:
                    return Color.Black;
            }
        }

        /// <summary>
        /// Clears both cursors and removes every signal from the chart, one at a time from the
        /// front of the list.
        /// </summary>
        public static void ClearChart(ChartData chartData)
        {
            chartData.ChartVolatile.ConnectedRidersMainActor = false;
            chartData.ChartVolatile.ConnectedRidersMainActor = false;
            chartData.ChartVolatile.CursorLeft = null;
            chartData.ChartVolatile.CursorRight = null;

            while (chartData.SignalDisplayDataList.Count > 0)
            {
                chartData.SignalDisplayDataList.RemoveAt(0);
            }
        }

        #endregion

        #region Private functions

        /// <summary>
        /// Fills vx with the first PlantSize frequencies, and vy and vz with RespVelPos magnitude
        /// and phase chosen by plot type. vy and vz are filled to their full length, so the plant
        /// needs at least that many responses, and every value must be a VelPlantFreqResponse. The
        /// motor-plant case adds 20·log10 of the key's W to the magnitude and 90 to the phase; for
        /// example, W = 100 adds 40. The ICmd case also adds Resp's magnitude and phase. Any other
        /// plot type leaves vy and vz untouched.
        /// </summary>
        public static void PrepareVelPosPlantData(VelocityPlantIdentClass plant, VelocityPositionPlotType plotType, double[] vx, double[] vy, double[] vz)
        {
            Array.Copy(plant.PlantResponse.Keys.AsEnumerable().Select(x => x.F).ToArray(), vx, plant.PlantSize);

            switch (plotType)
            {
                case VelocityPositionPlotType.VelPosPlant:
                    Array.Copy(plant.PlantResponse.Values.AsEnumerable().Select(x => ((VelPlantFreqResponse)x).RespVelPos.Magnitude).ToArray(), vy, vy.Length);
                    Array.Copy(plant.PlantResponse.Values.AsEnumerable().Select(x => ((VelPlantFreqResponse)x).RespVelPos.Phase).ToArray(), vz, vz.Length);
                    break;
                case VelocityPositionPlotType.VelPosVelMotorPlant:
                    Array.Copy(plant.PlantResponse.AsEnumerable().Select(x => ((VelPlantFreqResponse)x.Value).RespVelPos.Magnitude + 20 * Math.Log10(x.Key.W)).ToArray(), vy, vy.Length);
                    Array.Copy(plant.PlantResponse.Values.AsEnumerable().Select(x => ((VelPlantFreqResponse)x).RespVelPos.Phase + 90).ToArray(), vz, vz.Length);
                    break;
                case VelocityPositionPlotType.VelPosICmdPlant:
                    Array.Copy(plant.PlantResponse.AsEnumerable().Select(x => ((VelPlantFreqResponse)x.Value).RespVelPos.Magnitude + 20 * Math.Log10(x.Key.W) + x.Value.Resp.Magnitude).ToArray(), vy, vy.Length);
                    Array.Copy(plant.PlantResponse.Values.AsEnumerable().Select(x => ((VelPlantFreqResponse)x).RespVelPos.Phase + 90 + x.Resp.Phase).ToArray(), vz, vz.Length);
                    break;
            }
        }

        /// <summary>
        /// Returns false for the first plant that cannot be drawn. That is a plant with a negative
        /// or +∞ frequency, or an infinite minimum or maximum of Resp magnitude or phase. With
        /// isPosition set, the same applies to RespPosition magnitude and phase. A null list, an
        /// empty list and plants with no responses all pass. With isPosition set, the cast throws
        /// if a response is not a VelPlantFreqResponse.
        /// </summary>
        public static bool VerifyPlantsBeforeDrawing(List<VelocityPlantIdentClass> plants, bool isPosition)
        {
            if (plants == null)
                return true;

            foreach (var curPlant in plants)
            {
                double min, max;
                if (curPlant.PlantResponse.Any())
                {
                    // Only the extremes are tested, which is enough because any +∞ is the maximum
                    // and any -∞ the minimum. For example, magnitudes {-∞, 3} fail on the minimum.
                    min = curPlant.PlantResponse.Keys.Min(x => x.F);
                    max = curPlant.PlantResponse.Keys.Max(x => x.F);
                    if ((min < 0) || double.IsPositiveInfinity(max))
                        return false;
                    min = curPlant.PlantResponse.Values.Min(x => x.Resp.Magnitude);
                    max = curPlant.PlantResponse.Values.Max(x => x.Resp.Magnitude);
                    if (double.IsNegativeInfinity(min) || double.IsPositiveInfinity(max))
                        return false;
                    min = curPlant.PlantResponse.Values.Min(x => x.Resp.Phase);
                    max = curPlant.PlantResponse.Values.Max(x => x.Resp.Phase);
                    if (double.IsNegativeInfinity(min) || double.IsPositiveInfinity(max))
                        return false;
                    if (isPosition)
                    {
                        min = curPlant.PlantResponse.Values.Min(x => ((VelPlantFreqResponse)x).RespPosition.Magnitude);
                        max = curPlant.PlantResponse.Values.Max(x => ((VelPlantFreqResponse)x).RespPosition.Magnitude);
                        if (double.IsNegativeInfinity(min) || double.IsPositiveInfinity(max))
                            return false;
                        min = curPlant.PlantResponse.Values.Min(x => ((VelPlantFreqResponse)x).RespPosition.Phase);
                        max = curPlant.PlantResponse.Values.Max(x => ((VelPlantFreqResponse)x).RespPosition.Phase);
                        if (double.IsNegativeInfinity(min) || double.IsPositiveInfinity(max))
                            return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// On gantry pages the Gantry resource text and a space are put in front of the name;
        /// otherwise the name is returned unchanged.
        /// </summary>
        private static string GetChartName(string resourceName, bool isGantry)
        {
            if (isGantry)
                return Properties.Resources.Gantry + " " + resourceName;
            return resourceName;
        }

        #endregion
    }
}
