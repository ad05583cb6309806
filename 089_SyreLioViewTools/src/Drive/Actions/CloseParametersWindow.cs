/*
 * Closes the window that holds the button, optionally committing parameters first. With IsUpdate
 * on and a model set, the model is updated from its parameters model. For a GMAS model, the
 * single-axis commands model is then updated as well, or the group commands model when IsNotGroup
 * is false. The group path then runs the group-update action and raises the
 * group-parameters-changed event. Any failed update shows its errors and returns, leaving the
 * window open for correction.
 */
using System.Windows;
using System.Windows.Controls;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Tools.Model.MultiAxesMotion;
using System.Windows.Forms;
using SyreLio.Controller.Action;
using System.Windows.Interactivity;
using SyreLio.Tools.Action.GMAS;
using SyreLio.Tools.Action.DriveCommands;
using SyreLio.Tools.Model.Drive;
using Button = System.Windows.Controls.Button;

namespace SyreLio.View.Tools.Drive.Actions
{
    public class CloseParametersWindow : TriggerAction<Button>
    {
        public AxisMotionBaseToolModel ToolModel
        {
            get { return (AxisMotionBaseToolModel)GetValue(ToolModelProperty); }
            set { SetValue(ToolModelProperty, value); }
        }

        /// <summary>
        /// Defaults to false, in which case the window closes without updating anything.
        /// </summary>
        public bool IsUpdate
        {
            get { return (bool)GetValue(IsUpdateProperty); }
            set { SetValue(IsUpdateProperty, value); }
        }

        /// <summary>
        /// read or write only on group if false
        /// </summary>
        public bool IsNotGroup
        {
            get { return (bool)GetValue(IsNotGroupProperty); }
            set { SetValue(IsNotGroupProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            if (ToolModel != null && IsUpdate)
            {
                string resultsErrors;

                // Failure shows the returned errors and returns before Close, so the dialog stays
                // open.
                if (!ToolModel.UpdateParamsFromParametersModel(out resultsErrors, true,true))
                {
                    ReaisErr(resultsErrors);
                    return;
                }

                // Errors recorded by the model are shown, but they do not stop the rest of the
                // update or the close.
                if (!string.IsNullOrEmpty(ToolModel.ErrorsOnUpdate))
                {
                    ReaisErr(ToolModel.ErrorsOnUpdate);
                }

                if (ToolModel is GmasAxisMotionToolModel)
                {
                    if (IsNotGroup)
                    {
                        if (!((GmasAxisMotionToolModel) ToolModel).CommandsToolModel.UpdateParamsFromParametersModel(out resultsErrors,true,true))
                        {
                            // On failure an empty error text shows no panel, yet the window still
                            // stays open.
                            if(!string.IsNullOrEmpty(resultsErrors))
                            ReaisErr(resultsErrors);
                            return;
                        }
                    }
                    else
                    {
                        if (!((GmasAxisMotionToolModel)ToolModel).GroupCommandsToolModel.UpdateParamsFromParametersModel(out resultsErrors, true))
                        {
                            if(!string.IsNullOrEmpty(resultsErrors))
                            ReaisErr(resultsErrors);
                            return;
                        }

                        // The action is fetched from the repository by type and cast to its
                        // concrete type before use.
                        var updateGroupMotionToolWithCommandParameters = (UpdateGroupMotionToolWithCommandParameters)ActionsRepository.Instance.GetIAction(typeof(UpdateGroupMotionToolWithCommandParameters));
                        updateGroupMotionToolWithCommandParameters.Execute(ToolModel as GmasAxisMotionToolModel); // обновление группового
                        ((GmasAxisMotionToolModel)ToolModel).RaiseGroupParametersChangedEvent();
                    }
                }
            }

            // Reached on success, or when no update was asked for. Window.GetWindow finds the
            // window hosting the button.
            Window.GetWindow(AssociatedObject).Close();
        }

        private void ReaisErr(string err)
        {
            // Uses the drive header by default and switches to the GMAS header for GMAS models.
            string header = Properties.Resources.Drive_ProfilerError_Header;

            if (ToolModel is GmasAxisMotionToolModel)
            {
                header = Properties.Resources.GMAS_ProfilerError_Header;
            }

            MessagePanel.ShowErrorMessagePanel(header, err, MessageBoxButtons.OK);
        }

        public static readonly DependencyProperty ToolModelProperty =
                                    DependencyProperty.Register("ToolModel",
                                    typeof(AxisMotionBaseToolModel),
                                    typeof(CloseParametersWindow),
                                    new UIPropertyMetadata(null));

        public static readonly DependencyProperty IsUpdateProperty =
                                   DependencyProperty.Register("IsUpdate",
                                   typeof(bool),
                                   typeof(CloseParametersWindow),
                                   new UIPropertyMetadata(false));

        /// <summary>
        /// Defaults to true, so the single-axis commands path is used unless XAML sets it to false.
        /// </summary>
        public static readonly DependencyProperty IsNotGroupProperty =
                                   DependencyProperty.Register("IsNotGroup",
                                   typeof(bool),
                                   typeof(CloseParametersWindow),
                                   new UIPropertyMetadata(true));
    }
}
