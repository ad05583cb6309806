/*
 * Lets the target context menu open when a programming model is present and decides which target
 * entries are shown. Most target commands are shown only while enabled, so of each
 * connect/disconnect, start/stop, mode or startup pair only the currently executable ones appear.
 * The critical-error reset depends on the target's type and version instead.
 */
using SyreLio.Target.Model.TargetDevices;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands.Target;
using SyreLio.Core.Base.Strings;

namespace SyreLio.GmasIEC61131Programming.View.Menu
{
	#region ShowContextMenuTargetIECCommand Class

	public sealed class ShowContextMenuTargetIECCommand : ContextMenuShowCommand
    {
        #region Constructor

        public ShowContextMenuTargetIECCommand() : base("GmasIECProgrammingContextMenuTarget") {}

        #endregion Constructor

        #region ContextMenuShowCommand Members

        /// <summary>
        /// Only the programming model is checked here; the rest is left to the base class.
        /// </summary>
        public override bool CanShowContextMenu(object parameter)
        {
            if (GetProgrammingModel(parameter) == null)
                return false;

            return base.CanShowContextMenu(parameter);
        }

        public override void UpdateContexMenuItemVisibility(MenuItemModel itemModel)
        {
            // Separators, submenus and commands not listed below keep their visibility.
            if (itemModel == null || itemModel.Command == null)
                return;

            // IsEnabled calls the command's CanExecute with the entry's parameter, so visibility
            // follows whether the command can run.
            if (itemModel.Command is TargetConnectIECCommand ||
                itemModel.Command is TargetDisconnectIECCommand)
                itemModel.IsVisible = itemModel.IsEnabled;

            if (itemModel.Command is TargetRuntimeStartIECCommand ||
                itemModel.Command is TargetRuntimeStopIECCommand)
                itemModel.IsVisible = itemModel.IsEnabled;

            if (itemModel.Command is TargetToOperationModeIECCommand||
                itemModel.Command is TargetToPreOperationModeIECCommand)
                itemModel.IsVisible = itemModel.IsEnabled;

            if (itemModel.Command is AllowTargetRuntimeStartAtStartupIECCommand ||
                itemModel.Command is DenyTargetRuntimeStartAtStartupIECCommand)
                itemModel.IsVisible = itemModel.IsEnabled;

            if (itemModel.Command is ResetGmasCriticalErrorIECCommand)
            {
                // Shown only for a MaestroTargetModel whose comparable version is at least
                // NotationConventions.GmasNewConfigFileFormatVersion; any other target type, or no
                // target, hides it.
                var maestroModel = GetTargetModel(itemModel.CommandParameter) as MaestroTargetModel;
                itemModel.IsVisible = maestroModel != null && maestroModel.GetComparableVersion() >= NotationConventions.GmasNewConfigFileFormatVersion;
            }
        }
        #endregion ContextMenuShowCommand Members
    }

	#endregion ShowContextMenuTargetIECCommand Class

}
