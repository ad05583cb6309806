/*
 * Lets the user pick the entry point of the right-clicked project from candidates found in its
 * program. Execute saves the open file through SaveAsciiFileCommand first, then offers the
 * candidates in a modal list preselected with the current entry point. GetDefaultEntryPoint
 * chooses one without asking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Controller.Command;
using SyreLio.Core.UI;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.DriveProgramming.Model;
using SyreLio.ErrorProcessing;

namespace SyreLio.DriveProgramming.Command
{
    public class ChangeEntryPointCommand : NoneRuntimeCommand
    {
        public override void Execute(object parameter)
        {
            DriveUPtoolModel toolModel = parameter as DriveUPtoolModel;
            DriveProjectModel project = toolModel.Solution.GetProjectByName(toolModel.RightClickSelectionResults.SelectedNodeName);
            if (string.IsNullOrEmpty(project.ActiveProgramPath) || !System.IO.File.Exists(project.ActiveProgramPath))
            {
                return;
            }
            try
            {
                //save file
                ICommand save = CommandRepository.Instance.GetCommand(typeof(SaveAsciiFileCommand));
                // A failed save is only logged; the command continues.
                save.Execute(toolModel);
            }
            catch (Exception e)
            {
                log.Error(e.ToString());
            }

            // Programs serves only as a gate: a null result ends the command before any candidates
            // are listed.
            List<string> Programs = DriveProgrammingUtils.GetUncommented(DriveProgrammingUtils.GetText(project));
            if (Programs == null)
            { return; }

            List<string> collectionStrings = DriveProgrammingUtils.GetPossibleEntrtPoints(project);
            // With no candidates the current entry point is cleared before the error is shown.
            if (collectionStrings == null || collectionStrings.Count == 0)
            {
                project.EntryPoint = string.Empty;
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.ERROR, true, "notValidEntryPoint", new string[] { });
                
                return;
            }
            ObservableStringListWithSelection listEntries = new ObservableStringListWithSelection();
            foreach (string s in collectionStrings)
            {
                listEntries.Add(s);
            }
            listEntries.CurrentItem = project.EntryPoint;

            if (!InputSimpleListPanel.ShowModal(listEntries, "Entry Points", 280, 240))
            {
                return;
            }

            // Cancelling or an empty selection keeps the existing entry point.
            if (String.IsNullOrEmpty(listEntries.CurrentItem))
            {
                return;
            }

            project.EntryPoint = listEntries.CurrentItem;
            
        }



        /// <summary>
        /// Returns null with no candidates, main() when it is among them, and otherwise the first
        /// candidate; for candidates foo() and main() the result is main().
        /// </summary>
        public static string GetDefaultEntryPoint(DriveProjectModel dpr)
        {
            List<string> collectionStrings = DriveProgrammingUtils.GetPossibleEntrtPoints(dpr);
            if (collectionStrings.Count == 0)
            {
                return null;
            }
            if (collectionStrings.Contains("main()"))
            {
                return "main()";
            }
            return collectionStrings[0];
        }

        private static readonly ILog log = LogManager.GetLogger(typeof(ChangeEntryPointCommand));
    }
}
