/*
 * Chooses which output context menu entries are shown from the kind of output tab page the entry's
 * parameter resolves to, and provides the converter that turns a command parameter into that page.
 * Each page kind has its own table. Breakpoints pages show the two breakpoint removers.
 * Cross-reference pages show clear, copy and the six cross-reference commands. Runtime and
 * call-stack pages show clear, copy and application statistics, and any other page shows clear and
 * copy only. Page types are tested in that order, so a page matching more than one is handled by
 * the first, and commands not in the tables keep their visibility.
 */
using System.Resources;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands;
using SyreLio.GmasIEC61131Programming.View.Menu;

namespace SyreLio.GmasIEC61131Programming.View.Output
{
	#region ShowContextMenuOutputCommand Class

	public sealed class ShowContextMenuOutputIECCommand : ContextMenuShowCommand
    {
        #region Constructor

        public ShowContextMenuOutputIECCommand() : base("GmasIECProgrammingContextMenuOutput") {}

        #endregion Constructor

        #region ContextMenuShowCommand Members

        /// <summary>
        /// Only a programming model is required; the base class decides the rest.
        /// </summary>
        public override bool CanShowContextMenu(object parameter)
        {
            var programming = GetProgrammingModel(parameter);
            if (programming == null)
                return false;

            return base.CanShowContextMenu(parameter);
        }

        public override void UpdateContexMenuItemVisibility(MenuItemModel itemModel)
        {
            // Separators and submenus report no command and are left unchanged.
            if (itemModel == null || itemModel.Command == null)
                return;

            // A parameter that does not resolve to an output page gives null, which fails every
            // type test and reaches the default table at the end.
            var pageOutput = OutputCommandParameterConverter.GetPageOutput(itemModel.CommandParameter);
            var pageBreakpoints = pageOutput as TabPageOutputBreakpointsSimple;
            // Breakpoints page: only remove-breakpoint and remove-all-breakpoints are shown;
            // clear, copy, cross-reference and statistics entries are hidden.
            if (pageBreakpoints != null)
            {
                if (itemModel.Command is ClearOutputIECCommand)
                    itemModel.IsVisible = false;
                else if (itemModel.Command is CopyOutputTextIECCommand)
                    itemModel.IsVisible = false;
                else if (itemModel.Command is RemoveBreakpointOutputIECCommand)
                    itemModel.IsVisible = true;
                else if (itemModel.Command is RemoveAllBreakpointsOutputIECCommand)
                    itemModel.IsVisible = true;
                else if (itemModel.Command is CrossRefLibraryElementsIECCommand)
                    itemModel.IsVisible = false;
                else if (itemModel.Command is CrossRefUnusedVariablesIECCommand)
                    itemModel.IsVisible = false;
                else if (itemModel.Command is CrossRefMultiVarAssignmentsIECCommand)
                    itemModel.IsVisible = false;
                else if (itemModel.Command is CrossRefProjectVariablesInfoIECCommand)
                    itemModel.IsVisible = false;
                else if (itemModel.Command is CrossRefFindInFilesIECCommand)
                    itemModel.IsVisible = false;
                else if (itemModel.Command is CrossRefReplaceInFilesIECCommand)
                    itemModel.IsVisible = false;
                else if (itemModel.Command is AppStatisticsOutputIECCommand)
                    itemModel.IsVisible = false;
                // Returning here stops the later tables from overriding this one.
                return;
            }

            var pageCrossReference = pageOutput as TabPageOutputCrossReferencesSimple;
            // Cross-reference page: clear, copy and every cross-reference command are shown, while
            // breakpoint and statistics entries are hidden.
            if (pageCrossReference != null)
            {
                if (itemModel.Command is ClearOutputIECCommand)
                    itemModel.IsVisible = true;
                else if (itemModel.Command is CopyOutputTextIECCommand)
                    itemModel.IsVisible = true;
                else if (itemModel.Command is RemoveBreakpointOutputIECCommand)
                    itemModel.IsVisible = false;
                else if (itemModel.Command is RemoveAllBreakpointsOutputIECCommand)
                    itemModel.IsVisible = false;
                else if (itemModel.Command is CrossRefLibraryElementsIECCommand)
                    itemModel.IsVisible = true;
                else if (itemModel.Command is CrossRefUnusedVariablesIECCommand)
                    itemModel.IsVisible = true;
                else if (itemModel.Command is CrossRefMultiVarAssignmentsIECCommand)
                    itemModel.IsVisible = true;
                else if (itemModel.Command is CrossRefProjectVariablesInfoIECCommand)
                    itemModel.IsVisible = true;
                else if (itemModel.Command is CrossRefFindInFilesIECCommand)
                    itemModel.IsVisible = true;
                else if (itemModel.Command is CrossRefReplaceInFilesIECCommand)
                    itemModel.IsVisible = true;
                else if (itemModel.Command is AppStatisticsOutputIECCommand)
                    itemModel.IsVisible = false;
                return;
            }

            // Runtime and call-stack pages share one table: clear, copy and application statistics
            // are shown, and breakpoint and cross-reference entries are hidden.
            if (pageOutput is TabPageOutputRuntimeSimple || pageOutput is TabPageOutputCallStackSimple)
            {
                if (itemModel.Command is ClearOutputIECCommand)
                    itemModel.IsVisible = true;
                else if (itemModel.Command is CopyOutputTextIECCommand)
                    itemModel.IsVisible = true;
                else if (itemModel.Command is RemoveBreakpointOutputIECCommand)
                    itemModel.IsVisible = false;
                else if (itemModel.Command is RemoveAllBreakpointsOutputIECCommand)
                    itemModel.IsVisible = false;
                else if (itemModel.Command is CrossRefLibraryElementsIECCommand)
                    itemModel.IsVisible = false;
                else if (itemModel.Command is CrossRefUnusedVariablesIECCommand)
                    itemModel.IsVisible = false;
                else if (itemModel.Command is CrossRefMultiVarAssignmentsIECCommand)
                    itemModel.IsVisible = false;
                else if (itemModel.Command is CrossRefProjectVariablesInfoIECCommand)
                    itemModel.IsVisible = false;
                else if (itemModel.Command is CrossRefFindInFilesIECCommand)
                    itemModel.IsVisible = false;
                else if (itemModel.Command is CrossRefReplaceInFilesIECCommand)
                    itemModel.IsVisible = false;
                else if (itemModel.Command is AppStatisticsOutputIECCommand)
                    itemModel.IsVisible = true;
                return;
            }


            // Default for any other page, including a parameter that resolved to no page: only
            // clear and copy are shown.
            if (itemModel.Command is ClearOutputIECCommand)
                itemModel.IsVisible = true;
            else if (itemModel.Command is CopyOutputTextIECCommand)
                itemModel.IsVisible = true;
            else if (itemModel.Command is RemoveBreakpointOutputIECCommand)
                itemModel.IsVisible = false;
            else if (itemModel.Command is RemoveAllBreakpointsOutputIECCommand)
                itemModel.IsVisible = false;
            else if (itemModel.Command is CrossRefLibraryElementsIECCommand)
                itemModel.IsVisible = false;
            else if (itemModel.Command is CrossRefUnusedVariablesIECCommand)
                itemModel.IsVisible = false;
            else if (itemModel.Command is CrossRefMultiVarAssignmentsIECCommand)
                itemModel.IsVisible = false;
            else if (itemModel.Command is CrossRefProjectVariablesInfoIECCommand)
                itemModel.IsVisible = false;
            else if (itemModel.Command is CrossRefFindInFilesIECCommand)
                itemModel.IsVisible = false;
            else if (itemModel.Command is CrossRefReplaceInFilesIECCommand)
                itemModel.IsVisible = false;
            else if (itemModel.Command is AppStatisticsOutputIECCommand)
                itemModel.IsVisible = false;
        }
        #endregion ContextMenuShowCommand Members
    }

	#endregion ShowContextMenuOutputCommand Class
	#region OutputCommandParameterConverter

	/// <summary>
	/// Resolves a command parameter to an output tab page; used by BaseOutputIECCommand and by the
	/// output context menu above.
	/// </summary>
	public class OutputCommandParameterConverter : BaseCommandParameterConverter
    {
        /// <summary>
        /// Converts through a new BaseCommandParameterConverter to TabPageOutputSimple; a result of
        /// any other type becomes null through the as cast.
        /// </summary>
        public static TabPageOutputSimple GetPageOutput(object parameter)
        {
            var converter = new BaseCommandParameterConverter();
            return converter.Convert(parameter, typeof (TabPageOutputSimple), null) as TabPageOutputSimple;
        }
    }

	#endregion OutputCommandParameterConverter
}
