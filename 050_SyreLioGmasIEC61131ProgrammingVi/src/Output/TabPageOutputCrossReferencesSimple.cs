/*
 * Output page fixed to the CrossReferences output type; callers supply only the label.
 */
using SyreLio.GmasIEC61131Programming.Model;


namespace SyreLio.GmasIEC61131Programming.View.Output
{
    public class TabPageOutputCrossReferencesSimple
                                : TabPageOutputSimple
    {
        public TabPageOutputCrossReferencesSimple(string label)
            : base(label, OutputType.CrossReferences)
        {
        }
    }
}
