


/*
 * Holds one IToolModel reference that callers can read and replace.
 */
namespace SyreLio.Tools.Model
{
    public class RibbonToolModel 
    {
        /// <summary>
        /// Starts null until assigned, and the setter accepts any value unchecked.
        /// </summary>
        public IToolModel CurrentTool { get; set; }

    }
}
