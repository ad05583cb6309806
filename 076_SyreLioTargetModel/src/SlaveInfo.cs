/*
 * Holds a device's Id, node name and product name.
 */
namespace SyreLio.Target.Model
{
    public class SlaveInfo
    {
        public int Id { get; set; }

        public string NodeName { get; set; }

        public string ProductName { get; set; }
    }
}
