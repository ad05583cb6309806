/*
 * Models one instance of a program unit, named by a slash-separated path whose last segment is the
 * instance name and whose rest is the parent path. The InstancePath setter and the three-argument
 * constructor keep path, name and parent consistent with one another.
 */
namespace SyreLio.GmasIEC61131Programming.Model
{
    public class UDFBInstanceModel : ProgramContainer, IPOUInstance
    {
        #region ctors

        /// <summary>
        /// Passes the program's name to the base; path, name and parent stay null until another
        /// constructor or the setter fills them in.
        /// </summary>
        public UDFBInstanceModel(ProgramModel program)
            : base(program.Name, program)
        {
        }

        public UDFBInstanceModel(string instance, ProgramModel program)
            : this(program)
        {
            InstancePath = instance;
        }

        public UDFBInstanceModel(string instName, string instParent, ProgramModel program)
            : this(program)
        {
            InstanceName = instName;
            InstanceParent = instParent;
            // Writes the field directly and builds the path from its parts instead of splitting it
            // again; an empty parent gives just the name, so "Motor1" with parent "Main" gives
            // "Main/Motor1".
            instance = string.IsNullOrEmpty(instParent) ? instName : string.Format("{0}/{1}", instParent, instName);
        }
        #endregion

        private string instance;

        public string InstancePath
        {
            get { return instance; }
            set
            {
                instance = value;
                if (string.IsNullOrEmpty(instance))
                {
                    InstanceName = string.Empty;
                    InstanceParent = string.Empty;
                }
                else
                {
                    // Splits at the last slash: "Main/Motor1/Timer" gives name "Timer" and parent
                    // "Main/Motor1", and "Timer" alone gives an empty parent.
                    var idx = instance.LastIndexOf('/');
                    InstanceName = (idx < 0) ? instance : instance.Substring(idx + 1);
                    InstanceParent = (idx < 0) ? string.Empty : instance.Substring(0, idx);
                }
            }
        }

        public string InstanceName { get; protected set; }
        public string InstanceParent { get; protected set; }

    }
}
