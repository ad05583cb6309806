/*
 * Fills an analysis view model with the charts an analysis result may go to and with per-type form
 * defaults. Execute finds the tool model behind DataModel and rebuilds AvailableSignals,
 * AvailableChartIndicies and ChartVectorLength. Which charts are eligible depends on whether the
 * type is Fft and whether DataModel is a SignalsSetupEditorModel; AddChartVectorLength records the
 * vector length of each listed chart. A switch on Type then sets collection labels, factor and
 * offset defaults and which inputs are shown, while AvailableSignals is left empty for the caller
 * to fill.
 */
using System.Collections.Generic;
using SyreLio.Recorder.Model;
using System.Linq;
using SyreLio.Recorder.Model.Analysis;
using System;
using SyreLio.Controller.Action;
using SyreLio.Recorder.Action.Properties;
using SyreLio.Recorder.Action.Exceptions;
using System.Collections.ObjectModel;
using SyreLio.Recorder.Model.Setup;
using SyreLio.Tools.Model;

namespace SyreLio.Recorder.Action.AnalysisActions
{
    public class InitializeAnalysisModelDescriptorGeneralDataAction : IActionBaseExt<AnalysisSignalViewModel>
    {
        #region IActionBaseExt<AnalysisSignalViewModel> Members

        public void Execute(AnalysisSignalViewModel analysisModelDescriptor)
        {
            // AvailableSignals is replaced by an empty collection on every call, so signals must
            // be added to it after this action runs.
            analysisModelDescriptor.AvailableSignals = new ObservableCollection<AnalyzedSignalDescriptor>();
            RecorderToolModel toolModel = null;
            // A RecorderToolModel is used directly and the two editor models supply theirs through
            // ToolModel; any other DataModel falls to the ChartEditorModel branch, where the
            // as-cast yields null and reading ToolModel throws NullReferenceException.
            if (analysisModelDescriptor.DataModel is RecorderToolModel)
            {
                toolModel = analysisModelDescriptor.DataModel as RecorderToolModel;
            }
            else if (analysisModelDescriptor.DataModel is SignalsSetupEditorModel)
            {
                toolModel = (analysisModelDescriptor.DataModel as SignalsSetupEditorModel).ToolModel;
            }
            else
            {
                toolModel = (analysisModelDescriptor.DataModel as ChartEditorModel).ToolModel;
            }

            // Both maps start empty on each call; keys are chart indexes and the text is the
            // 1-based label from Resources.Chart_txt, so index 0 is shown as chart 1.
            analysisModelDescriptor.AvailableChartIndicies = new Dictionary<int, string>();
            analysisModelDescriptor.ChartVectorLength = new Dictionary<int, int>();
            // For non-FFT types only chart keys 0 to 7 are examined, and ChartIndex is not
            // assigned on this path.
            if (analysisModelDescriptor.Type != AnalysisType.Fft)
            {
                for (var i = 0; i < 8; i++)
                {
                    var chartData = toolModel.DispData.ChartDataList[i];
                    // A chart qualifies when it holds no signals, or when it has persistent
                    // settings that are not an FFT chart's, meaning its X axis is not named as the
                    // FFT axis or it has its own X-axis signal; a non-empty chart with null
                    // ChartPersistent is skipped.
                    if (chartData.SignalDisplayDataList.Count == 0
                        || (chartData.ChartPersistent != null
                            && (chartData.ChartPersistent.XAxisName != Resources.XAXIS_NAME_FFT
                                || chartData.ChartPersistent.XAxisSignal != null)))
                    {
                        analysisModelDescriptor.AvailableChartIndicies.Add(i,
                            string.Format(Resources.Chart_txt, i + 1));
                        // While signals setup is being edited no vector lengths are recorded, so
                        // ChartVectorLength stays empty.
                        if (!(analysisModelDescriptor.DataModel is SignalsSetupEditorModel))
                        {
                            AddChartVectorLength(analysisModelDescriptor, chartData);
                        }
                    }
                }
            }
            else
            {
                // During setup editing charts are judged from the pending setup lists rather than
                // the displayed data, walking ChartDataList.Keys in their enumeration order.
                if (analysisModelDescriptor.DataModel is SignalsSetupEditorModel)
                {
                    int chartIndex = -1;
                    foreach (var c in toolModel.DispData.ChartDataList.Keys)
                    {
                        // A chart qualifies when it has no setup list, or when the first entry of
                        // its list is an AnalysisSetupModel of type Fft; a chart whose setup list
                        // exists but is empty is excluded.
                        if (!((analysisModelDescriptor.DataModel as SignalsSetupEditorModel).SignalsSetupList.ContainsKey(c))
                            || ((analysisModelDescriptor.DataModel as SignalsSetupEditorModel).SignalsSetupList[c].Count > 0 
                            && (analysisModelDescriptor.DataModel as SignalsSetupEditorModel).SignalsSetupList[c][0] is AnalysisSetupModel 
                            && ((analysisModelDescriptor.DataModel as SignalsSetupEditorModel).SignalsSetupList[c][0] as AnalysisSetupModel).Type == AnalysisType.Fft))
                        {
                            analysisModelDescriptor.AvailableChartIndicies.Add(c, 
                                string.Format(Resources.Chart_txt, c + 1));
                            // ChartIndex becomes the first qualifying key, or stays -1 when none
                            // qualify.
                            if (chartIndex < 0)
                            {
                                chartIndex = c;
                            }
                        }
                    }
                    analysisModelDescriptor.ChartIndex = chartIndex;
                }
                else
                {
                    int chartIndex = -1;
                    for (var i = 0; i < toolModel.DispData.ChartDataList.Count; i++)
                    {
                        var chartData = toolModel.DispData.ChartDataList[i];
                        // Outside setup editing a chart qualifies when it is empty or when its
                        // first displayed signal comes from an Fft analysis; the signals after the
                        // first are not checked.
                        if (chartData.SignalDisplayDataList.Count == 0
                            || ((chartData.SignalDisplayDataList[0].AnalysisModel != null
                            && chartData.SignalDisplayDataList[0].AnalysisModel.Type == AnalysisType.Fft)))
                        {
                            analysisModelDescriptor.AvailableChartIndicies.Add(i,
                                string.Format(Resources.Chart_txt, i + 1));
                            AddChartVectorLength(analysisModelDescriptor, chartData);
                            if (chartIndex < 0)
                            {
                                chartIndex = i;
                            }
                        }
                    }
                    analysisModelDescriptor.ChartIndex = chartIndex;
                }
                // Only the FFT path throws when no chart qualifies; the non-FFT path leaves the
                // map empty without error.
                if (analysisModelDescriptor.AvailableChartIndicies.Count == 0)
                {
                    throw new NoFreeChartsForFftAnalysisChartException();
                }
            }

            // A type with no case here changes none of the properties below.
            switch (analysisModelDescriptor.Type)
            {
                // Vector offers one collection with no factor or offset, and of the four
                // one-collection cases that set the same values (with ScaleOffsetFilter,
                // Compare_Not and Compare) it is the only one limited to a single signal.
                case AnalysisType.Vector:
                    analysisModelDescriptor.CollectionOneName = Resources.Vectors_txt;
                    analysisModelDescriptor.CollectionTwoName = string.Empty;
                    analysisModelDescriptor.ShowCollectionTwo = false;
                    analysisModelDescriptor.FactorText = "0";
                    analysisModelDescriptor.FactorFormat = FactorFormat.Decimal;
                    analysisModelDescriptor.ShowFactor = false;
                    analysisModelDescriptor.FactorName = string.Empty;
                    analysisModelDescriptor.Offset = 0;
                    analysisModelDescriptor.OffsetText = "0";
                    analysisModelDescriptor.ShowOffset = false;
                    analysisModelDescriptor.SingleSignalAllowedOnly = true;
                    analysisModelDescriptor.ShowScope = false;
                    break;
                case AnalysisType.Add:
                    // Add shows both collections, labelled add and subtract, plus a constant to
                    // add that defaults to 0.
                    analysisModelDescriptor.CollectionOneName = Resources.Add_txt;
                    analysisModelDescriptor.CollectionTwoName = Resources.Subtract_txt;
                    analysisModelDescriptor.ShowCollectionTwo = true;
                    analysisModelDescriptor.FactorText = "0";
                    analysisModelDescriptor.FactorFormat = FactorFormat.Decimal;
                    analysisModelDescriptor.ShowFactor = true;
                    analysisModelDescriptor.FactorName = Resources.Constant_to_add_txt;
                    analysisModelDescriptor.Offset = 0;
                    analysisModelDescriptor.OffsetText = "0";
                    analysisModelDescriptor.ShowOffset = false;
                    analysisModelDescriptor.SingleSignalAllowedOnly = false;
                    analysisModelDescriptor.ShowScope = false;
                    break;
                case AnalysisType.Multiply:
                    analysisModelDescriptor.CollectionOneName = Resources.Multiply_txt;
                    analysisModelDescriptor.CollectionTwoName = Resources.Divide_txt;
                    analysisModelDescriptor.ShowCollectionTwo = true;
                    // Multiply is the only case that shows the offset input, and its factor
                    // defaults to 1.
                    analysisModelDescriptor.FactorText = "1";
                    analysisModelDescriptor.FactorFormat = FactorFormat.Decimal;
                    analysisModelDescriptor.ShowFactor = true;
                    analysisModelDescriptor.FactorName = Resources.MultiplicationFactor;
                    analysisModelDescriptor.Offset = 0;
                    analysisModelDescriptor.OffsetText = "0";
                    analysisModelDescriptor.ShowOffset = true;
                    analysisModelDescriptor.SingleSignalAllowedOnly = false;
                    analysisModelDescriptor.ShowScope = false;
                    break;
                case AnalysisType.ScaleOffsetFilter:
                    // ScaleOffsetFilter, Compare_Not and Compare set identical defaults and allow
                    // several signals.
                    analysisModelDescriptor.CollectionOneName = Resources.Vectors_txt;
                    analysisModelDescriptor.CollectionTwoName = string.Empty;
                    analysisModelDescriptor.ShowCollectionTwo = false;
                    analysisModelDescriptor.FactorText = "0";
                    analysisModelDescriptor.FactorFormat = FactorFormat.Decimal;
                    analysisModelDescriptor.ShowFactor = false;
                    analysisModelDescriptor.FactorName = string.Empty;
                    analysisModelDescriptor.Offset = 0;
                    analysisModelDescriptor.OffsetText = "0";
                    analysisModelDescriptor.ShowOffset = false;
                    analysisModelDescriptor.SingleSignalAllowedOnly = false;
                    analysisModelDescriptor.ShowScope = false;
                    break;
                case AnalysisType.Compare_Not:
                    analysisModelDescriptor.CollectionOneName = Resources.Vectors_txt;
                    analysisModelDescriptor.CollectionTwoName = string.Empty;
                    analysisModelDescriptor.ShowCollectionTwo = false;
                    analysisModelDescriptor.FactorText = "0";
                    analysisModelDescriptor.FactorFormat = FactorFormat.Decimal;
                    analysisModelDescriptor.ShowFactor = false;
                    analysisModelDescriptor.FactorName = string.Empty;
                    analysisModelDescriptor.Offset = 0;
                    analysisModelDescriptor.OffsetText = "0";
                    analysisModelDescriptor.ShowOffset = false;
                    analysisModelDescriptor.SingleSignalAllowedOnly = false;
                    analysisModelDescriptor.ShowScope = false;
                    break;
                case AnalysisType.Compare:
                    analysisModelDescriptor.CollectionOneName = Resources.Vectors_txt;
                    analysisModelDescriptor.CollectionTwoName = string.Empty;
                    analysisModelDescriptor.ShowCollectionTwo = false;
                    analysisModelDescriptor.FactorText = "0";
                    analysisModelDescriptor.FactorFormat = FactorFormat.Decimal;
                    analysisModelDescriptor.ShowFactor = false;
                    analysisModelDescriptor.FactorName = string.Empty;
                    analysisModelDescriptor.Offset = 0;
                    analysisModelDescriptor.OffsetText = "0";
                    analysisModelDescriptor.ShowOffset = false;
                    analysisModelDescriptor.SingleSignalAllowedOnly = false;
                    analysisModelDescriptor.ShowScope = false;
                    break;
                case AnalysisType.GetBit:
                    analysisModelDescriptor.CollectionOneName = Resources.Vectors_txt;
                    analysisModelDescriptor.CollectionTwoName = string.Empty;
                    analysisModelDescriptor.ShowCollectionTwo = false;
                    // GetBit enters its factor in Bits format, as the bit to extract, starting at
                    // 0.
                    analysisModelDescriptor.FactorFormat = FactorFormat.Bits;
                    analysisModelDescriptor.FactorText = "0";
                    analysisModelDescriptor.ShowFactor = true;
                    analysisModelDescriptor.FactorName = Resources.Bit_to_extract_txt;
                    analysisModelDescriptor.Offset = 0;
                    analysisModelDescriptor.OffsetText = "0";
                    analysisModelDescriptor.ShowOffset = false;
                    analysisModelDescriptor.SingleSignalAllowedOnly = true;
                    analysisModelDescriptor.ShowScope = false;
                    break;
                case AnalysisType.SetResetMask:
                    analysisModelDescriptor.CollectionOneName = Resources.Vectors_txt;
                    analysisModelDescriptor.CollectionTwoName = string.Empty;
                    analysisModelDescriptor.ShowCollectionTwo = false;
                    analysisModelDescriptor.FactorFormat = FactorFormat.Hexadecimal;
                    // FactorText holds 255, the decimal text of hexadecimal FF, while FactorFormat
                    // marks the input as hexadecimal.
                    analysisModelDescriptor.FactorText = Convert.ToInt32("FF", 16).ToString();
                    analysisModelDescriptor.ShowFactor = true;
                    analysisModelDescriptor.FactorName = Resources.Mask_txt;
                    analysisModelDescriptor.Offset = 0;
                    analysisModelDescriptor.OffsetText = "0";
                    analysisModelDescriptor.ShowOffset = false;
                    analysisModelDescriptor.SingleSignalAllowedOnly = true;
                    analysisModelDescriptor.ShowScope = false;
                    break;
                case AnalysisType.Calculus:
                    analysisModelDescriptor.CollectionOneName = Resources.Subtract_txt;
                    analysisModelDescriptor.CollectionTwoName = Resources.Differentiate_by_txt;
                    // for calculus second collection is time vector, if input signal changed - we have to to sample of time vector - differentiating
                    analysisModelDescriptor.ShowCollectionTwo = true;
                    // Calculus and Integrate are the only cases that set
                    // RequiredValuesInEachCollection; every other case leaves the value it already
                    // had.
                    analysisModelDescriptor.RequiredValuesInEachCollection = true;
                    analysisModelDescriptor.FactorText = "1";
                    analysisModelDescriptor.FactorFormat = FactorFormat.Decimal;
                    analysisModelDescriptor.ShowFactor = true;
                    analysisModelDescriptor.FactorName = Resources.MultiplicationFactor;
                    analysisModelDescriptor.Offset = 0;
                    analysisModelDescriptor.OffsetText = "0";
                    analysisModelDescriptor.ShowOffset = false;
                    analysisModelDescriptor.SingleSignalAllowedOnly = true;
                    analysisModelDescriptor.ShowScope = false;
                    break;
                case AnalysisType.Integrate:
                    analysisModelDescriptor.CollectionOneName = Resources.Source_txt;
                    analysisModelDescriptor.CollectionTwoName = Resources.Integrate_by_txt;
                    // for integration second collection is time vector, if input signal changed - we have to to sample of time vector - integration
                    analysisModelDescriptor.ShowCollectionTwo = true;
                    analysisModelDescriptor.RequiredValuesInEachCollection = true;
                    analysisModelDescriptor.FactorText = "1";
                    analysisModelDescriptor.FactorFormat = FactorFormat.Decimal;
                    analysisModelDescriptor.ShowFactor = true;
                    analysisModelDescriptor.FactorName = Resources.MultiplicationFactor;
                    analysisModelDescriptor.Offset = 0;
                    analysisModelDescriptor.OffsetText = "0";
                    analysisModelDescriptor.ShowOffset = false;
                    analysisModelDescriptor.SingleSignalAllowedOnly = true;
                    analysisModelDescriptor.ShowScope = false;
                    break;
                case AnalysisType.Fft:
                    analysisModelDescriptor.CollectionOneName = Resources.Vectors_txt;
                    // Fft is the only case that shows the scope choice, and it defaults to the
                    // full signal rather than the span between cursors; it does not assign
                    // CollectionTwoName, so the earlier label stays.
                    analysisModelDescriptor.ShowCollectionTwo = false;
                    analysisModelDescriptor.FactorText = "1";
                    analysisModelDescriptor.FactorFormat = FactorFormat.Decimal;
                    analysisModelDescriptor.ShowFactor = true;
                    analysisModelDescriptor.FactorName = Resources.MultiplicationFactor;
                    analysisModelDescriptor.Offset = 0;
                    analysisModelDescriptor.OffsetText = "0";
                    analysisModelDescriptor.ShowOffset = false;
                    analysisModelDescriptor.SingleSignalAllowedOnly = true;
                    analysisModelDescriptor.ShowScope = true;
                    analysisModelDescriptor.FullSignal = true;
                    analysisModelDescriptor.BetweenCursors = false;
                    break;
            }
        }

        /// <summary>
        /// Records a chart's sample count: the X-axis signal's count when one is set, otherwise the
        /// first displayed signal's count, otherwise 0. It expects ChartPersistent to be set
        /// because that is read first, and Dictionary.Add throws ArgumentException if
        /// chartData.Index is already a key.
        /// </summary>
        private void AddChartVectorLength(AnalysisSignalViewModel analysisModelDescriptor, ChartData chartData)
        {
            int vectorLength = 0;
            if (chartData.ChartPersistent.XAxisSignal != null)
            {
                vectorLength = chartData.ChartPersistent.XAxisSignal.DataCollection.Count;
            }
            else if (chartData.SignalDisplayDataList.Count > 0)
            {
                vectorLength = chartData.SignalDisplayDataList[0].SignalData.DataCollection.Count;
            }

            analysisModelDescriptor.ChartVectorLength.Add(chartData.Index, vectorLength);
        }

        #endregion

        #region IActionBaseExt Members

        /// <summary>
        /// The action needs a descriptor, so the parameterless overload always throws
        /// NotSupportedException.
        /// </summary>
        public void Execute()
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
