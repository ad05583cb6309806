/*
 * Prepares the parameter models of a motion tool, then shows AxisParametersToolView as a modal
 * dialog. The work runs in three stages: motion configuration, homing configuration, then building
 * and showing the dialog. Configuration is done by actions fetched by type from ActionsRepository,
 * each given the model it sets up. For GMAS tools the dialog also receives the single-axis or
 * group commands model as InnerToolModel. IsParametersDialogOpen stays true while ShowDialog
 * blocks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SyreLio.Tools.Model.MultiAxesMotion;
using System.Windows.Interop;
using SyreLio.Core.UI;
using System.Windows.Interactivity;
using SyreLio.Tools.Action.GMAS;
using SyreLio.Tools.Action.DriveCommands;
using SyreLio.Controller.Action;
using SyreLio.Tools.Model.Drive;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Interfaces;
using TextBox = System.Windows.Controls.TextBox;


namespace SyreLio.View.Tools.Drive.Actions
{
    public class OpenParametersWindow : TriggerAction<Button>
    {
        public AxisMotionBaseToolModel ToolModel
        {
            get { return (AxisMotionBaseToolModel)GetValue(ToolModelProperty); }
            set { SetValue(ToolModelProperty, value); }
        }

        public bool IsOnlyHoming
        {
            get { return (bool)GetValue(IsOnlyHomingProperty); }
            set { SetValue(IsOnlyHomingProperty, value); }
        }

        public bool IsOnlyMotionParameters
        {
            get { return (bool)GetValue(IsOnlyMotionParametersProperty); }
            set { SetValue(IsOnlyMotionParametersProperty, value); }
        }

        public bool IsGroup
        {
            get { return (bool)GetValue(IsGroupProperty); }
            set { SetValue(IsGroupProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            // With no model there is nothing to configure or show.
            if(ToolModel == null)
            {
                return;
            }

            if (IsOnlyHoming)
            {
                // Homing-only mode skips motion configuration and just sets view flags: motion
                // hidden, not a group, homing selected first.
                ToolModel.ParametersModel.IsMotionVisible = false;
                ToolModel.ParametersModel.IsNotGroup = true;
                ToolModel.ParametersModel.IsHomingSelectedFirst = true;
            }
            else
            {
                // Full mode: a drive model gets its motion parameters configured directly. A GMAS
                // model configures its group or single-axis commands model, depending on IsGroup.
                if(ToolModel is AxisMotionToolModel)
                {
                    var configureAxisMotionParametersAction = (ConfigureAxisMotionParametersAction)ActionsRepository.Instance.GetIAction(typeof(ConfigureAxisMotionParametersAction));
                    configureAxisMotionParametersAction.Execute(ToolModel as AxisMotionToolModel);
                }
                else
                    if (ToolModel is GmasAxisMotionToolModel)
                    {
                        if (IsGroup)
                        {
                            var configureGmasMotionParametersAction = (ConfigureGmasGroupParametersAction)ActionsRepository.Instance.GetIAction(typeof(ConfigureGmasGroupParametersAction));
                            var model = ToolModel as GmasAxisMotionToolModel;
                            // The group commands model receives the tool's current GMAS target
                            // before it is configured.
                            model.GroupCommandsToolModel.GmasTarget = model.GmasTarget;

                            configureGmasMotionParametersAction.Execute(model.GroupCommandsToolModel);
                        }
                        else
                        {
                            var configureGmasMotionParametersAction = (ConfigureGmasMotionParametersAction)ActionsRepository.Instance.GetIAction(typeof(ConfigureGmasMotionParametersAction));
                            configureGmasMotionParametersAction.Execute((ToolModel as GmasAxisMotionToolModel).CommandsToolModel);
                        }
                    }
            }

            // Homing stage: a drive model always gets DS402 homing configured, even with
            // IsOnlyMotionParameters. For other models, that flag hides homing on the commands
            // model's parameters model. Otherwise a non-group GMAS model gets homing configured,
            // and a group gets none.
            if (ToolModel is AxisMotionToolModel)
            {
                var configureAxisHomingParametersAction = (ConfigureAxisHomingDS402ParametersAction)ActionsRepository.Instance.GetIAction(typeof(ConfigureAxisHomingDS402ParametersAction));
                configureAxisHomingParametersAction.Execute(ToolModel as AxisMotionToolModel);
            }
            else
                if (IsOnlyMotionParameters)
                {
                    ((ToolModel as GmasAxisMotionToolModel).CommandsToolModel).ParametersModel.IsHomingVisible = false;
                }
                else
                    if (ToolModel is GmasAxisMotionToolModel && !IsGroup)// не группа
                    {
                        var configureGmasHoming402ParametersAction = (ConfigureGmasHoming402ParametersAction)ActionsRepository.Instance.GetIAction(typeof(ConfigureGmasHoming402ParametersAction));
                        configureGmasHoming402ParametersAction.Execute((ToolModel as GmasAxisMotionToolModel).CommandsToolModel); // настроить выбор доступных элементов GroupMotionToolView  

                    }
            // Открываем окно параметров
            GmasAxisMotionBaseToolModel newModel = null;

            // режим параметров
            if (ToolModel is GmasAxisMotionToolModel )
            {
                // IsGroup picks which commands model the dialog edits. A drive model leaves it
                // null.
                if (IsGroup)
                {
                    newModel = ((GmasAxisMotionToolModel)ToolModel).GroupCommandsToolModel;
                }
                else
                {
                    newModel = ((GmasAxisMotionToolModel)ToolModel).CommandsToolModel;
                }
            }

            // Title text is chosen by model type and stays empty for any other type. The target's
            // name is appended after a space when a target is selected.
            string hhh = string.Empty;

            if (ToolModel is GmasAxisMotionToolModel)
                hhh = Properties.Resources.GmasProfilerParametersTitle;
            else if (ToolModel is AxisMotionToolModel)
                hhh = Properties.Resources.DriveProfilerParametersTitle;


            // SelectedTarget is a TargetModel, so it always has a Name.
            if (ToolModel.SelectedTarget != null)
                hhh += " " +ToolModel.SelectedTarget.Name;            

            // The whole tool model is the dialog's DataContext. The commands model, if any, is
            // passed separately.
            AxisParametersToolView dialog = new AxisParametersToolView
            {
                DataContext = ToolModel,
                InnerToolModel = newModel,
                Title = hhh
            };


            // The owner is the active MDI window if there is one, else the main window. If neither
            // yields a handle, the dialog is shown without an owner.
            var activeWindowHwd = IntPtr.Zero;

            var mdiWindow = VisualHelper.GetActiveWindow();
            if (mdiWindow != null)
                activeWindowHwd = new WindowInteropHelper(mdiWindow).Handle;
            else if (MainWindowHolder.Instance.MainWindow != null)
                activeWindowHwd = new WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;

            if (activeWindowHwd != IntPtr.Zero)
            {               
                // WindowInteropHelper sets the owner from a raw window handle, so it works for
                // whichever window supplied it.
                new WindowInteropHelper(dialog).Owner = activeWindowHwd;
            }

            // ShowDialog blocks until the dialog closes, so the flag is true exactly while the
            // dialog is open.
            ToolModel.IsParametersDialogOpen = true;
            dialog.ShowDialog();
            ToolModel.IsParametersDialogOpen = false;
        }

        /// <summary>
        /// Defaults are ToolModel null and all three mode flags false, which gives full motion plus
        /// homing configuration.
        /// </summary>
        public static readonly DependencyProperty ToolModelProperty =
                                    DependencyProperty.Register("ToolModel",
                                    typeof(AxisMotionBaseToolModel),
                                    typeof(OpenParametersWindow),
                                    new UIPropertyMetadata(null));

        public static readonly DependencyProperty IsOnlyHomingProperty =
                                    DependencyProperty.Register("IsOnlyHoming",
                                    typeof(bool),
                                    typeof(OpenParametersWindow),
                                    new UIPropertyMetadata(false));

        public static readonly DependencyProperty IsOnlyMotionParametersProperty =
                                   DependencyProperty.Register("IsOnlyMotionParameters",
                                   typeof(bool),
                                   typeof(OpenParametersWindow),
                                   new UIPropertyMetadata(false));

        public static readonly DependencyProperty IsGroupProperty =
                                   DependencyProperty.Register("IsGroup",
                                   typeof(bool),
                                   typeof(OpenParametersWindow),
                                   new UIPropertyMetadata(false));
    }
}
