namespace SyreLio.Tools.Model
{
    /// <summary>
    /// One entry of a parameters comparison: the line from the left file and the line from the
    /// right file (null when the file lacks it), and how they differ. An entry starts as Equal.
    /// </summary>
    public class Compare
    {
        public Compare()
        {
            Different = Difference.Equal;
        }

        public string Left { get; set; }

        public string Right { get; set; }

        public Difference Different { get; set; }
    }
}
