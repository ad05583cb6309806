/*
 * Argument for a Find command that carries the search pattern, which defaults to an empty string.
 */
using System;

namespace SyreLio.GmasIEC61131Programming.Model
{
    public class EditorCommandFindArgv : EditorCommandArgv
    {
        public EditorCommandFindArgv(IProjectContainer pou, String pattern = "")
            : base(EditorCommandType.Find, pou)
        {
            Pattern = pattern;
        }

        public String Pattern { get; set; }
    }
}
