using System.Collections.Generic;
using SyreLio.Core.Base.Elements;

namespace SyreLio.Controls.ViewModel
{
    /// <summary>
    /// An entry of the exit tree: a category or a file name.
    /// </summary>
    public interface IExitItem : INamedElement
    {
    }

    /// <summary>
    /// A named group of exit items (one per tool); its items may be file names or nested
    /// categories.
    /// </summary>
    public class ExitCategory : NamedElement, IExitItem
    {
        public List<IExitItem> Items { get; set; } = new List<IExitItem>();
    }

    /// <summary>
    /// A leaf of the exit tree: the name of one file.
    /// </summary>
    public class ExitName : NamedElement, IExitItem
    {
        public ExitName()
        {
        }

        public ExitName(string name) : base(name)
        {
        }
    }

    /// <summary>
    /// The categories shown as the roots of the exit tree.
    /// </summary>
    public class ExitRepository
    {
        public List<ExitCategory> Categories { get; } = new List<ExitCategory>();
    }
}
