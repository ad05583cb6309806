/*
 * Switches linked riders across charts on or off, based on the active chart's
 * ConnectedRidersMainActor flag, and only the active chart may keep that flag. When the flag is
 * set, riders are placed on every visible chart that shares the active chart's X scale and X axis
 * name. The active chart's riders and the chart itself are then recorded in the tool model as the
 * main ones. When the flag is cleared, riders are removed from every visible chart and the main
 * riders are nulled.
 */
using System;

using SyreLio.Controller.Action;
using SyreLio.Recorder.Model;
using DraleLix.Common.EASComponents.Recording;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    public class ConnectRidersAction : IActionBaseExt<RecorderToolModel>
    {
            public void Execute(RecorderToolModel toolModel)
            {
                // Charts are addressed by 0..Count - 1, and the flag is cleared on every chart
                // except the active one, so at most one chart drives the linked riders.
                for (int i = 0; i < toolModel.DispData.ChartDataList.Count; i++)
                {
                    if (i != toolModel.ActiveNumChart)
                    {
                        toolModel.DispData.ChartDataList[i].ChartVolatile.ConnectedRidersMainActor = false;
                    }
                }

                if (toolModel.DispData.ChartDataList[toolModel.ActiveNumChart].ChartVolatile.ConnectedRidersMainActor)
                {
                    foreach (ChartData chartData in toolModel.DispData.ChartDataList.Values)
                    {
                        // The active chart passes this test itself when it is visible, so it gets
                        // riders too.
                        if (chartData.ChartVolatile.Visible &&
                            (toolModel.DispData.ChartDataList[toolModel.ActiveNumChart].ChartPersistent.XAxisScale == chartData.ChartPersistent.XAxisScale) &&
                            (toolModel.DispData.ChartDataList[toolModel.ActiveNumChart].ChartPersistent.XAxisName == chartData.ChartPersistent.XAxisName))
                        {
                            // A plain cursor is removed first, because riders occupy the same
                            // CursorLeft and CursorRight slots.
                            if (chartData.ChartVolatile.CursorLeft != null)
                            {
                                IActionBaseExt<ChartData> actionRemoveCursor = ActionsRepository.GetInstance().GetIAction(typeof(RemoveCursorOnActiveChartAction)) as IActionBaseExt<ChartData>;
                                if (actionRemoveCursor != null)
                                {
                                    actionRemoveCursor.Execute(chartData);
                                }
                            }

                            IActionBaseExt<Tuple<ChartData, RiderData, RiderData>> actionSetRider = ActionsRepository.Instance.GetIAction(typeof(SetRiderOnActiveChartAction)) as IActionBaseExt<Tuple<ChartData, RiderData, RiderData>>;
                            if (actionSetRider != null)
                            {
                                actionSetRider.Execute(new Tuple<ChartData, RiderData, RiderData>(chartData, null, null));
                            }
                        }
                    }

                    // The as casts yield null when the active chart's cursors are not riders, so
                    // MainRider1 and MainRider2 can end up null here.
                    toolModel.MainRider1 = toolModel.DispData.ChartDataList[toolModel.ActiveNumChart].ChartVolatile.CursorLeft as RiderData;
                    toolModel.MainRider2 = toolModel.DispData.ChartDataList[toolModel.ActiveNumChart].ChartVolatile.CursorRight as RiderData;
                    toolModel.MainChartData = toolModel.DispData.ChartDataList[toolModel.ActiveNumChart];
                }
                else
                {
                    foreach (ChartData chartData in toolModel.DispData.ChartDataList.Values)
                    {
                        if (chartData.ChartVolatile.Visible)
                        {
                            IActionBaseExt<ChartData> action = ActionsRepository.Instance.GetIAction(typeof(RemoveRiderOnActiveChartAction)) as IActionBaseExt<ChartData>;
                            if (action != null)
                            {
                                action.Execute(chartData);
                            }
                        }
                    }

                    // MainChartData is left unchanged on this path; ConnectXYAction also writes
                    // that field.
                    toolModel.MainRider1 = null;
                    toolModel.MainRider2 = null;
                }
            }

            public void Execute()
            {
                throw new NotSupportedException();
            }
    }
}
