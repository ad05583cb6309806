using System;
using System.Windows;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.View.Find;
using SyreLio.GmasIEC61131Programming.ViewModel.Find;
using SyreLio.GmasIEC61131Programming.Wrappers.K5;

namespace SyreLio.GmasIEC61131Programming.View.Output
{
    #region BaseCrossRefOutputIECCommand Class

    /// <summary>
    /// Cross reference commands of the output pane: they run on the active project and write
    /// their lines into the list of the output page they get with the programming model.
    /// </summary>
    public abstract class BaseCrossRefOutputIECCommand : BaseOutputIECCommand
    {
        public override bool CanExecute(object parameter)
        {
            var programming = GetProgrammingModel(parameter);
            if (programming == null || programming.ActiveProject == null)
                return false;

            var output = GetPageOutput(parameter);
            return output != null && output.InnerList != null;
        }

        protected static IntPtr GetListHandle(TabPageOutputSimple output)
        {
            return output.InnerList.Handle;
        }
    }

    #endregion BaseCrossRefOutputIECCommand Class

    #region CrossRefFindInFilesIECCommand Class

    /// <summary>
    /// Opens the find window for the files of the active project; the lines found go to the
    /// cross references, and next and previous walk through them.
    /// </summary>
    public class CrossRefFindInFilesIECCommand : BaseCrossRefOutputIECCommand
    {
        private static Window findModelessWindow;

        public static void CloseFindModeless()
        {
            if (findModelessWindow == null || !findModelessWindow.IsVisible)
                return;

            findModelessWindow.Close();
        }

        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
                return;

            var programming = GetProgrammingModel(parameter);
            var listHandle = GetListHandle(GetPageOutput(parameter));
            ExtendedFindModel findModel = null;
            findModel = new ExtendedFindModel(
                pattern =>
                {
                    var project = programming.ActiveProject;
                    if (string.IsNullOrWhiteSpace(pattern) || project == null)
                        return;

                    programming.FireOutputCrossRefClear();
                    uint flags = (findModel.MatchWholeWord ? K5WrapRef.K5XREF_WHOLEWORD : 0) |
                                 (findModel.MatchCase ? K5WrapRef.K5XREF_CASES : 0);
                    K5WrapRef.FindInFiles(project.Folder, pattern, listHandle, IntPtr.Zero, flags, 0);
                },
                pattern => programming.FireOutputCrossRefNextLineMessage(),
                pattern => programming.FireOutputCrossRefPrevLineMessage(),
                GetString(parameter));

            CloseFindModeless();
            findModelessWindow = ExtendedFindWindow.ShowModelModeless(findModel);
        }
    }

    #endregion CrossRefFindInFilesIECCommand Class

    #region CrossRefReplaceInFilesIECCommand Class

    /// <summary>
    /// Replaces text in the files of the active project (the engine asks what to replace); the
    /// changed lines go to the cross references.
    /// </summary>
    public class CrossRefReplaceInFilesIECCommand : BaseCrossRefOutputIECCommand
    {
        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
                return;

            var programming = GetProgrammingModel(parameter);
            var project = programming.ActiveProject;
            if (project.ReadOnly || project.IsProjectConnected)
                return;

            var output = GetPageOutput(parameter);
            programming.FireOutputCrossRefClear();
            K5WrapRef.ReplaceInFiles(output.Handle, project.Folder, GetString(parameter) ?? string.Empty, GetListHandle(output), IntPtr.Zero, 0, 0);
        }
    }

    #endregion CrossRefReplaceInFilesIECCommand Class

    #region CrossRefMultiVarAssignmentsIECCommand Class

    /// <summary>
    /// Lists the variables of the active project that are assigned in more than one place.
    /// </summary>
    public class CrossRefMultiVarAssignmentsIECCommand : BaseCrossRefOutputIECCommand
    {
        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
                return;

            var programming = GetProgrammingModel(parameter);
            programming.FireOutputCrossRefClear();
            K5WrapRef.FindMultAssign(programming.ActiveProject.Folder, GetListHandle(GetPageOutput(parameter)), IntPtr.Zero, 0, 0);
        }
    }

    #endregion CrossRefMultiVarAssignmentsIECCommand Class

    #region CrossRefUnusedVariablesIECCommand Class

    /// <summary>
    /// Lists the variables of the active project that no program uses.
    /// </summary>
    public class CrossRefUnusedVariablesIECCommand : BaseCrossRefOutputIECCommand
    {
        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
                return;

            var programming = GetProgrammingModel(parameter);
            var folder = programming.ActiveProject.Folder;
            programming.FireOutputCrossRefClear();
            K5WrapRef.FindUnusedVars(folder, folder, GetListHandle(GetPageOutput(parameter)), IntPtr.Zero, 0, 0);
        }
    }

    #endregion CrossRefUnusedVariablesIECCommand Class

    #region CrossRefLibraryElementsIECCommand Class

    /// <summary>
    /// Lists the library elements the active project uses, each with the file it comes from.
    /// </summary>
    public class CrossRefLibraryElementsIECCommand : BaseCrossRefOutputIECCommand
    {
        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
                return;

            var programming = GetProgrammingModel(parameter);
            programming.FireOutputCrossRefClear();
            foreach (var element in ProjectModel.GetLibraryElements(programming.ActiveProject))
            {
                programming.FireOutputCrossRefMessage(string.Format("{0}: {1}", element.Key, element.Value));
            }
        }
    }

    #endregion CrossRefLibraryElementsIECCommand Class

    #region CrossRefProjectVariablesInfoIECCommand Class

    /// <summary>
    /// Lists the variables of the active project with their description.
    /// </summary>
    public class CrossRefProjectVariablesInfoIECCommand : BaseCrossRefOutputIECCommand
    {
        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
                return;

            var programming = GetProgrammingModel(parameter);
            programming.FireOutputCrossRefClear();
            var variables = programming.ActiveProject.GetVariablesInfo();
            if (variables == null)
                return;

            foreach (var variable in variables)
            {
                programming.FireOutputCrossRefMessage(variable);
            }
        }
    }

    #endregion CrossRefProjectVariablesInfoIECCommand Class
}
