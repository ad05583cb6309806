namespace SyreLio.Tools.Model.MultiAxesMotion
{
    /// <summary>
    /// One named value of a ValuesCollection, such as an axis's position in a group command.
    /// </summary>
    public class Values
    {
        public Values()
        {
        }

        public Values(string name, double value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public double Value { get; set; }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
