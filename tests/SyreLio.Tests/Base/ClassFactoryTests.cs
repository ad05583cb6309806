using SyreLio.Core.Base;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;
using Xunit;

namespace SyreLio.Tests.Base
{
    public class ClassFactoryTests
    {
        [Fact]
        public void ServesTheObjectsOfTheDefinitionsFile()
        {
            Definitions.Load();

            Assert.Same(ClassFactory.Instance.GetObject("KinematicNames"), ClassFactory.Instance.GetObject("KinematicNames"));
            Assert.Equal("Y", KinematicNamesHelper.Instance.GetKinematicNameByIndex(1));
            Assert.Equal("", KinematicNamesHelper.Instance.GetKinematicNameByIndex(99));
            Assert.NotSame(ClassFactory.Instance.GetObject("ItemPropertiesToolModel"), ClassFactory.Instance.GetObject("ItemPropertiesToolModel"));
            Assert.IsType<ItemPropertiesToolModel>(ClassFactory.Instance.GetObject(typeof(ItemPropertiesToolModel)));
            Assert.Null(ClassFactory.Instance.GetObject("NoSuchObject"));
            Assert.Null(ClassFactory.Instance.GetObject(typeof(ClassFactoryTests)));
        }
    }
}
