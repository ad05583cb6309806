/*
 * Button action that commits the values edited in a GMAS tool's commands model, then raises the
 * model's apply-all-axes event. If the update fails, the returned error text is shown in an error
 * panel and the event is not raised. Nothing happens when ToolModel or its CommandsToolModel is
 * null.
 */
using System.Windows;
using System.Windows.Controls;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Tools.Model.MultiAxesMotion;
using System.Windows.Forms;
using System.Windows.Interactivity;
using Button = System.Windows.Controls.Button;

namespace SyreLio.View.Tools.Drive.Actions
{
    public class ApplyAllAction : TriggerAction<Button>
    {
        public static readonly DependencyProperty ToolModelProperty =
                                    DependencyProperty.Register("ToolModel",
                                    typeof(GmasAxisMotionToolModel),
                                    typeof(ApplyAllAction),
                                    new UIPropertyMetadata(null));


        public GmasAxisMotionToolModel ToolModel
        {
            get { return (GmasAxisMotionToolModel)GetValue(ToolModelProperty); }
            set { SetValue(ToolModelProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            if ((ToolModel != null) && (ToolModel.CommandsToolModel != null))
            {
                string resultsErrors;
                // The selected tab decides the flags: tab 0 passes (true), and any other tab
                // passes (false, true) to UpdateParamsFromParametersModel.
                if (ToolModel.SelectedIndexTab == 0)
                {
                    if (!ToolModel.CommandsToolModel.UpdateParamsFromParametersModel(out resultsErrors, true))
                    {
                        RaiseErr(resultsErrors);
                        return;
                    }
                }
                else
                {
                    if (!ToolModel.CommandsToolModel.UpdateParamsFromParametersModel(out resultsErrors, false, true))
                    {
                        RaiseErr(resultsErrors);
                        return;
                    }
                }
                // Reached only after the update reports success.
                ToolModel.RaiseApplyAllAxesEvent();
            }
        }

        /// <summary>
        /// Always uses the GMAS error header.
        /// </summary>
        private void RaiseErr(string err)
        {
            MessagePanel.ShowErrorMessagePanel(Properties.Resources.GMAS_ProfilerError_Header, err, MessageBoxButtons.OK);
        }
    }
}
