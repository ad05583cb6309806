using Spring.Context.Support;
using SyreLio.Core.Base;
using SyreLio.Tools.Model;

namespace SyreLio.Tests
{
    /// <summary>The program's shipped object definitions (SyreLio/services.xml, copied beside the tests).</summary>
    static class Definitions
    {
        static XmlApplicationContext _context;

        public static void Load()
        {
            if (_context == null) _context = new XmlApplicationContext("services.xml");
            ClassFactory.Instance.Factory = _context;
            ToolModelFactory.Initialize(_context);
        }
    }
}
