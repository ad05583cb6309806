/*
 * Carries the previous ToolModel of a change, stored in a public field by the constructor.
 */
using SyreLio.Tools.Model;

namespace SyreLio.Tuner.Model
{
    public class ToolModelChangedArgs
    {
        public ToolModel OldModel;

        public ToolModelChangedArgs( ToolModel oldModel )
        {
            OldModel = oldModel;
        }
    }
}
