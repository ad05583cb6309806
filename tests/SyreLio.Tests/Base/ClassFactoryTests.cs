using System.IO;
using Spring.Context.Support;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Undo;
using Xunit;

namespace SyreLio.Tests.Base
{
    public class ClassFactoryTests
    {
        [Fact]
        public void ServesTheObjectsOfTheDefinitionsFile()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path,
                "<objects xmlns='http://www.springframework.net'>" +
                "<object id='SharedUndo' type='SyreLio.Core.Base.Undo.UndoModel, SyreLio.Core.Base'><property name='UndoZeroPosition' value='true'/></object>" +
                "<object id='NewUndo' type='SyreLio.Core.Base.Undo.UndoModel, SyreLio.Core.Base' singleton='false'/>" +
                "</objects>");
            try
            {
                ClassFactory.Instance.Factory = new XmlApplicationContext(path);

                var shared = (UndoModel)ClassFactory.Instance.GetObject("SharedUndo");
                Assert.True(shared.UndoZeroPosition);
                Assert.Same(shared, ClassFactory.Instance.GetObject("SharedUndo"));
                Assert.NotSame(ClassFactory.Instance.GetObject("NewUndo"), ClassFactory.Instance.GetObject("NewUndo"));
                Assert.Same(shared, ClassFactory.Instance.GetObject(typeof(UndoModel)));
                Assert.Null(ClassFactory.Instance.GetObject("NoSuchObject"));
                Assert.Null(ClassFactory.Instance.GetObject(typeof(ClassFactoryTests)));
            }
            finally { File.Delete(path); }
        }
    }
}
