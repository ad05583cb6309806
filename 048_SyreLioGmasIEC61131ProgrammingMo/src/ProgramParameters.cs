using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using SyreLio.GmasIEC61131Programming.Wrappers.K5;

namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// The parameters (inputs, in/outs and outputs) of a sub-program or UDFB, in their order. They
    /// are the variables of the program's own group that carry a parameter flag. A change of any
    /// parameter is passed on through PropertyChanged with the parameter as sender.
    /// </summary>
    public class ProgramParameters : Collection<ProgramParameter>, INotifyPropertyChanged, ICloneable, IDisposable
    {
        public ProgramParameters(ProgramModel program)
        {
            Program = program;
        }

        #region Properties

        /// <summary>
        /// The program the parameters belong to; null for parameters not (yet) tied to one.
        /// </summary>
        public ProgramModel Program { get; private set; }

        #endregion

        #region Database

        /// <summary>
        /// Reads the parameters of the program from the database. Without a program the result is
        /// empty.
        /// </summary>
        public static ProgramParameters ObtainParameters(ProgramModel program)
        {
            var parameters = new ProgramParameters(program);
            if (program == null || program.Project == null)
            {
                return parameters;
            }

            uint client = program.DatabaseClient;
            uint project = program.DatabaseProject;
            uint group = program.GroupID;
            uint count = DBSrv.GetNbVar(client, project, group);
            if (count == 0)
            {
                return parameters;
            }

            var vars = new uint[count];
            DBSrv.GetVars(client, project, group, vars);
            foreach (uint varID in vars)
            {
                uint typeID = 0, dim = 0, stringLength = 0, flags = 0;
                string name = Marshal.PtrToStringAnsi(DBSrv.GetVarDesc(client, project, group, varID, ref typeID, ref dim, ref stringLength, ref flags));
                object attribute = GetProgramParameterAttribute(flags, name);
                if (attribute == null || string.IsNullOrEmpty(name))
                {
                    continue;
                }

                uint typeFlags = 0;
                string dataType = Marshal.PtrToStringAnsi(DBSrv.GetTypeDesc(client, project, typeID, ref typeFlags));
                parameters.Add(new ProgramParameter(program.Project, varID, name,
                    ProjectModel.GetComment(client, project, varID, CommentType.Long),
                    (ProgramParameterAttribute)attribute, dataType, dim, stringLength));
            }

            return parameters;
        }

        /// <summary>
        /// Reads the parameters of the project's program with that ID; null without a project or
        /// program.
        /// </summary>
        public static ProgramParameters ObtainParameters(ProjectModel project, uint programID)
        {
            if (project == null || programID == 0)
            {
                return null;
            }

            return ObtainParameters(project.GetProgramByID(programID) ?? project.GetProgramFromDatabase(programID));
        }

        /// <summary>
        /// The parameter kind that the variable flags give, or null for a variable that is no
        /// parameter. In/out parameters carry the input flag too, so they are recognised first.
        /// </summary>
        public static object GetProgramParameterAttribute(uint flags, string name)
        {
            if ((flags & (uint)ProgramParameterAttribute.InOut) == (uint)ProgramParameterAttribute.InOut)
            {
                return ProgramParameterAttribute.InOut;
            }
            if ((flags & (uint)FlagsIecVar.FLAG_INPUT_PARAMETER) != 0)
            {
                return ProgramParameterAttribute.Input;
            }
            if ((flags & (uint)FlagsIecVar.FLAG_OUTPUT_PARAMETER) != 0)
            {
                return ProgramParameterAttribute.Output;
            }
            return null;
        }

        /// <summary>
        /// Creates the parameters as variables of the program's group, in their order. Stops at the
        /// first one that cannot be created.
        /// </summary>
        public bool CreateParameters(ProgramModel program)
        {
            if (program == null)
            {
                return false;
            }

            foreach (var parameter in this)
            {
                if (!CreateParameter(program, parameter))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Brings the program's parameters in the database in line with these: parameters no longer
        /// listed are deleted, listed ones are updated and new ones created.
        /// </summary>
        public static bool ApplyParameters(ProgramParameters parameters, ProgramModel program)
        {
            return parameters != null && parameters.ApplyParameters(program);
        }

        public bool ApplyParameters(ProgramModel program)
        {
            if (program == null)
            {
                return false;
            }

            uint client = program.DatabaseClient;
            uint project = program.DatabaseProject;
            uint group = program.GroupID;
            bool result = true;

            foreach (var current in ObtainParameters(program).Where(current => this.All(p => p.ID != current.ID)))
            {
                result &= DBSrv.DeleteVar(client, project, group, current.ID) == 0;
            }

            foreach (var parameter in this)
            {
                if (parameter.ID == 0 || DBSrv.GetVarGroup(client, project, parameter.ID) != group)
                {
                    result &= CreateParameter(program, parameter);
                    continue;
                }

                uint typeID = 0, dim = 0, stringLength = 0, flags = 0;
                string name = Marshal.PtrToStringAnsi(DBSrv.GetVarDesc(client, project, group, parameter.ID, ref typeID, ref dim, ref stringLength, ref flags));
                if (!string.Equals(name, parameter.Name, StringComparison.Ordinal))
                {
                    result &= DBSrv.RenameVar(client, project, group, parameter.ID, parameter.Name) == 0;
                }

                uint newType = DBSrv.FindType(client, project, parameter.DataType);
                uint newFlags = (flags & ~(uint)ProgramParameterAttribute.InOut & ~(uint)ProgramParameterAttribute.Output) | (uint)parameter.Attribute;
                result &= newType != 0
                    && DBSrv.SetVarDesc(client, project, group, parameter.ID, newType, parameter.Dimension, (uint)parameter.StringLength, newFlags) == 0;
                result &= ProjectModel.SetComment(client, project, parameter.ID, parameter.Description ?? string.Empty, CommentType.Long);
            }

            return result;
        }

        private static bool CreateParameter(ProgramModel program, ProgramParameter parameter)
        {
            uint client = program.DatabaseClient;
            uint project = program.DatabaseProject;
            uint typeID = DBSrv.FindType(client, project, parameter.DataType);
            if (typeID == 0)
            {
                return false;
            }

            uint varID = DBSrv.CreateVar(client, project, program.GroupID, uint.MaxValue, typeID,
                parameter.Dimension, (uint)parameter.StringLength, (uint)parameter.Attribute, parameter.Name);
            if (varID == 0)
            {
                return false;
            }

            if (!string.IsNullOrWhiteSpace(parameter.Description))
            {
                ProjectModel.SetComment(client, project, varID, parameter.Description, CommentType.Long);
            }
            parameter.ID = varID;
            return true;
        }

        #endregion

        #region Comparing and searching

        /// <summary>
        /// True when the program's parameters in the database are the same as these.
        /// </summary>
        public bool IsEqualParameters(ProgramModel program)
        {
            return IsEqualParameters(ObtainParameters(program));
        }

        /// <summary>
        /// Same definitions in the same order; IDs and values are not compared.
        /// </summary>
        public bool IsEqualParameters(ProgramParameters parameters)
        {
            if (parameters == null || parameters.Count != Count)
            {
                return false;
            }

            for (int i = 0; i < Count; i++)
            {
                if (this[i] != parameters[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True when two parameters share a name (names compared without regard to case).
        /// </summary>
        public bool ContainsSameParameters()
        {
            return this.Where(p => p != null && p.Name != null)
                       .GroupBy(p => p.Name, StringComparer.InvariantCultureIgnoreCase)
                       .Any(g => g.Count() > 1);
        }

        public ProgramParameter FindParameter(string name)
        {
            int index;
            return FindParameter(name, out index);
        }

        /// <summary>
        /// The first parameter with that name (without regard to case) and its index, or null and
        /// -1.
        /// </summary>
        public ProgramParameter FindParameter(string name, out int index)
        {
            for (index = 0; index < Count; index++)
            {
                if (this[index] != null && string.Compare(this[index].Name, name, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    return this[index];
                }
            }
            index = -1;
            return null;
        }

        /// <summary>
        /// The number of inputs, in/outs included.
        /// </summary>
        public int GetAllInParametersNumber()
        {
            return this.Count(p => p != null && p.IsInputOrInOut);
        }

        public int GetOutParametersNumber()
        {
            return this.Count(p => p != null && p.IsOutput);
        }

        public ProgramParameters GetInParameters()
        {
            return GetParameters(ProgramParameterAttribute.Input);
        }

        public ProgramParameters GetInOutParameters()
        {
            return GetParameters(ProgramParameterAttribute.InOut);
        }

        public ProgramParameters GetOutParameters()
        {
            return GetParameters(ProgramParameterAttribute.Output);
        }

        /// <summary>
        /// The parameters of one attribute, in their order, in a new list of the same program.
        /// </summary>
        private ProgramParameters GetParameters(ProgramParameterAttribute attribute)
        {
            var parameters = new ProgramParameters(Program);
            foreach (var p in this.Where(p => p != null && p.Attribute == attribute))
            {
                parameters.Add(p);
            }
            return parameters;
        }

        #endregion

        #region Ordering

        /// <summary>
        /// Moves the parameter at the index before the previous one of its own list (inputs and
        /// in/outs, or outputs). False when there is none.
        /// </summary>
        public bool MoveParameterUp(int index)
        {
            if (index <= 0 || index >= Count)
            {
                return false;
            }

            for (int i = index - 1; i >= 0; i--)
            {
                if (this[i].IsInputOrInOut == this[index].IsInputOrInOut)
                {
                    Swap(i, index);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Moves the parameter at the index after the next one of its own list. False when there is
        /// none.
        /// </summary>
        public bool MoveParameterDown(int index)
        {
            if (index < 0 || index >= Count - 1)
            {
                return false;
            }

            for (int i = index + 1; i < Count; i++)
            {
                if (this[i].IsInputOrInOut == this[index].IsInputOrInOut)
                {
                    Swap(index, i);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Moves the parameter before the previous one of the same attribute (input, in/out or
        /// output). False when there is none.
        /// </summary>
        public bool MoveParameterUp(ProgramParameter parameter)
        {
            int index = IndexOf(parameter);
            for (int i = index - 1; i >= 0; i--)
            {
                if (this[i].Attribute == parameter.Attribute)
                {
                    Swap(i, index);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Moves the parameter after the next one of the same attribute. False when there is none.
        /// </summary>
        public bool MoveParameterDown(ProgramParameter parameter)
        {
            int index = IndexOf(parameter);
            if (index < 0)
            {
                return false;
            }

            for (int i = index + 1; i < Count; i++)
            {
                if (this[i].Attribute == parameter.Attribute)
                {
                    Swap(index, i);
                    return true;
                }
            }
            return false;
        }

        private void Swap(int first, int second)
        {
            var item = this[first];
            Items[first] = Items[second];
            Items[second] = item;
        }

        #endregion

        #region Collection

        protected override void InsertItem(int index, ProgramParameter item)
        {
            base.InsertItem(index, item);
            if (item != null)
            {
                item.PropertyChanged += OnParameterPropertyChanged;
            }
        }

        protected override void SetItem(int index, ProgramParameter item)
        {
            if (this[index] != null)
            {
                this[index].PropertyChanged -= OnParameterPropertyChanged;
            }
            base.SetItem(index, item);
            if (item != null)
            {
                item.PropertyChanged += OnParameterPropertyChanged;
            }
        }

        protected override void RemoveItem(int index)
        {
            if (this[index] != null)
            {
                this[index].PropertyChanged -= OnParameterPropertyChanged;
            }
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var item in this.Where(item => item != null))
            {
                item.PropertyChanged -= OnParameterPropertyChanged;
            }
            base.ClearItems();
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        private void OnParameterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged(sender, e);
        }

        #endregion

        #region ICloneable, IDisposable, equality

        /// <summary>
        /// A copy holding copies of the parameters.
        /// </summary>
        public object Clone()
        {
            var clone = new ProgramParameters(Program);
            foreach (var parameter in this)
            {
                clone.Add(parameter == null ? null : (ProgramParameter)parameter.Clone());
            }
            return clone;
        }

        public void Dispose()
        {
            Clear();
            Program = null;
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || IsEqualParameters(obj as ProgramParameters);
        }

        public override int GetHashCode()
        {
            return Count;
        }

        #endregion
    }
}
