/*
 * Base for editor command arguments; each stores its command type and is named "<project
 * name>-<type>", e.g. "Proj-Copy".
 */
using System;

namespace SyreLio.GmasIEC61131Programming.Model
{
    public abstract class EditorCommandArgv : POUContainer
    {
        protected EditorCommandArgv(EditorCommandType type, IProjectContainer pou)
            : base(String.Format("{0}-{1}", pou.Project.Name, type), pou)
        {
            CommandType = type;
        }

        public EditorCommandType CommandType { get; set; }
    }
}
