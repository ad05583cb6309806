/*
 * Holds the tool ID and target slot for AssignToolAction; an omitted index is -1, which that
 * action rejects.
 */
namespace SyreLio.Perspectives.Action
{
    public class AssignToolProperties
    {
        public int Index { get; set; }

        public string ToolID { get; set; }

        public AssignToolProperties(string toolID, int index = -1)
        {
            Index = index;
            ToolID = toolID;
        }
    }
}
