using System.Linq;
using System.Reflection;
using System.Resources;
using Xunit;

namespace SyreLio.Tests.CoreUI
{
    /// <summary>
    /// WPF finds a control library's default styles (022's edit table, row expander, ...) at
    /// themes/generic.baml among the WPF resources of the assembly its ThemeInfo names.
    /// </summary>
    public class ControlTemplatesTests
    {
        [Fact]
        public void CoreUIWpfHoldsItsGenericThemeWhereWpfLooksForIt()
        {
            var assembly = Assembly.Load("SyreLio.Core.UI.WPF");
            using (var resources = new ResourceReader(assembly.GetManifestResourceStream("SyreLio.Core.UI.WPF.g.resources")))
                Assert.Contains("themes/generic.baml", resources.Cast<System.Collections.DictionaryEntry>().Select(entry => (string)entry.Key));
        }
    }
}
