using SyreLio.Controller.Action;
using SyreLio.Recorder.Model;
using System;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    /// <summary>
    /// Initializes the chart properties editor from the display data.
    /// </summary>
    public class InitializeChartsPropertiesEditor : IActionBaseExt<ChartPropertiesModel>
    {
        #region Implementation of IAction

        /// <summary>
        /// Initializes the chart properties editor from the display data.
        /// </summary>
        /// <param name="model">Model with recording data.</param>
        public void Execute(ChartPropertiesModel model)
        {
            // All seven display settings are read from DisplayMData; ToolModel and DispData must
            // not be null, or this throws before any value is set.
            model.IsJoint = model.ToolModel.DispData.DisplayMData.AxisScaleJoint;
            model.AxisScaleSize = model.ToolModel.DispData.DisplayMData.AxisScaleSize;
            // The space above the maximum is copied to AdditionMax and the space below the minimum
            // to AdditionMin, so the two must not be swapped.
            model.AdditionMax = model.ToolModel.DispData.DisplayMData.DisplaySpacingAfterMax;
            model.AdditionMin = model.ToolModel.DispData.DisplayMData.DisplaySpacingBeforeMin;
            model.IsSolidLine = model.ToolModel.DispData.DisplayMData.IsSolidLine;
            model.GridDensity = model.ToolModel.DispData.DisplayMData.GridDensity;
            model.IsSmallFont = model.ToolModel.DispData.DisplayMData.IsSmallFont;
        }

        /// <summary>
        /// Not supported; use the overload with a model.
        /// </summary>
        public void Execute()
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
