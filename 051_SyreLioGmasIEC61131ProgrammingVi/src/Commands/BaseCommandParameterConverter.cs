using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;
using SyreLio.Target.Model;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands
{
    /// <summary>
    /// Command parameters of the IEC commands: a multi-binding gathers the objects of the
    /// context (programming model, project, program, editor, ...) into one array, and each
    /// command looks in it for the object of the type it needs.
    /// </summary>
    public class BaseCommandParameterConverter : IMultiValueConverter
    {
        /// <summary>
        /// Reads parameters with the typed getters of the commands.
        /// </summary>
        private sealed class ParameterReader : BaseCommandEx
        {
            public override bool CanExecute(object parameter)
            {
                return false;
            }

            public override void Execute(object parameter)
            {
            }
        }

        private static readonly ParameterReader Reader = new ParameterReader();

        #region IMultiValueConverter

        /// <summary>
        /// The bound values, as one array that is the command parameter.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values == null ? null : values.Clone();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// The parameter itself when it is of the type, else the first item of the parameter array
        /// that is, else the same search in the context. Null when none is.
        /// </summary>
        public object Convert(object parameter, Type targetType, object context = null)
        {
            if (targetType == null)
                return null;

            var found = Find(parameter, targetType);
            if (found == null && context != null)
                found = Find(context, targetType);
            return found;
        }

        private static object Find(object parameter, Type targetType)
        {
            if (parameter == null)
                return null;

            if (targetType.IsInstanceOfType(parameter))
                return parameter;

            var array = parameter as object[];
            if (array == null)
                return null;

            return array.FirstOrDefault(targetType.IsInstanceOfType);
        }

        #region Parameter arrays

        /// <summary>
        /// The item at the index of the parameter array, or null.
        /// </summary>
        public static object GetParameter(object parameter, uint index)
        {
            return Reader.GetParameter(parameter, index);
        }

        /// <summary>
        /// The parameter array with the object added at its end (the indexed items keep their
        /// places).
        /// </summary>
        public static object[] AddObject(object item, object parameter)
        {
            var array = parameter as object[];
            if (array == null)
                array = parameter == null ? new object[0] : new[] { parameter };

            var result = new object[array.Length + 1];
            array.CopyTo(result, 0);
            result[array.Length] = item;
            return result;
        }

        public static object[] AddString(string text, object parameter)
        {
            return AddObject(text, parameter);
        }

        /// <summary>
        /// A copy of the parameter array whose project is the given one.
        /// </summary>
        public static object[] ChangeProjectModel(ProjectModel project, object[] parameter)
        {
            if (parameter == null)
                return new object[] { project };

            var result = (object[])parameter.Clone();
            for (int i = 0; i < result.Length; i++)
            {
                if (result[i] is ProjectModel)
                {
                    result[i] = project;
                    return result;
                }
            }
            return AddObject(project, result);
        }

        #endregion

        #region Typed getters

        public static ProgrammingModel GetProgrammingModel(object parameter)
        {
            return Reader.GetProgrammingModel(parameter);
        }

        public static ProjectModel GetProjectModel(object parameter)
        {
            return Reader.GetProjectModel(parameter);
        }

        public static ProjectModel GetProjectModelEx(object parameter)
        {
            return Reader.GetProjectModelEx(parameter);
        }

        public static ProgramModel GetProgramModel(object parameter)
        {
            return Reader.GetProgramModel(parameter);
        }

        public static ProgramModel GetProgramModelEx(object parameter)
        {
            return Reader.GetProgramModelEx(parameter);
        }

        public static GraphicModel GetGraphicModel(object parameter)
        {
            return Reader.GetGraphicModel(parameter);
        }

        public static VariableModel GetVariableModel(object parameter)
        {
            return Reader.GetVariableModel(parameter);
        }

        public static Profile GetProfileEx(object parameter)
        {
            return Reader.GetProfileEx(parameter);
        }

        public static TargetModel GetTargetModel(object parameter)
        {
            return Reader.GetTargetModel(parameter);
        }

        public static UDFBInstanceModel GetUDFBInstance(object parameter)
        {
            return Reader.GetUDFBInstance(parameter);
        }

        public static EditorCommandArgv GetEditorCommandArgv(object parameter)
        {
            return Reader.GetEditorCommandArgv(parameter);
        }

        public static Edit GetEditor(object parameter)
        {
            return Reader.GetEditor(parameter);
        }

        public static string GetString(object parameter)
        {
            return Reader.GetString(parameter);
        }

        #endregion
    }
}
