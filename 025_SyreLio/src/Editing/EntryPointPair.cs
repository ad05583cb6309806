/*
 * An immutable pair of a line number and a point name, both fixed by the constructor.
 */
namespace SyreLio.Editing
{
    public class EntryPointPair
    {
        public EntryPointPair(int lineNum, string pointName)
        {
            this.LineNum = lineNum;
            this.PointName = pointName;
        }

        public int LineNum { get; private set; }
        public string PointName { get; private set; }
    }
}
