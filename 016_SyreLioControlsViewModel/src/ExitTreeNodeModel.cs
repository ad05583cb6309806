using System.Collections.Generic;
using System.Collections.ObjectModel;
using SyreLio.Core.Base.Elements;

namespace SyreLio.Controls.ViewModel
{

    /// <summary>
    /// Represents an exit node displayed in the tree view
    /// </summary>
    public class ExitTreeNodeModel : TreeNodeViewModel
    {
        /// <summary>
        /// Holds either the category or the file name this node shows; Name reads and writes
        /// through it.
        /// </summary>
        NamedElement _element;
        
        /// <summary>
        /// Set only for file nodes. Category nodes leave it null.
        /// </summary>
        private ExitName _command;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="category">The <see cref="ExitCategory"/> represented by this tree node</param>
        public ExitTreeNodeModel(ExitCategory category) : this(category, null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="category">The <see cref="ExitCategory"/> represented by this tree node</param>
        /// <param name="parent">The parent node of the category</param>
        public ExitTreeNodeModel(ExitCategory category, ExitTreeNodeModel parent) : base(parent)
        {
            _element = category;

            // Children are built eagerly and recursively, so nested categories become sub-nodes at
            // construction time.
            LoadTreeNodes(category);
        }

        public ExitTreeNodeModel(ExitName command, ExitTreeNodeModel parent) : base(parent)
        {
            _element = command;
            _command = command;
        }

        /// <summary>
        /// Load category items
        /// </summary>
        /// <param name="category"></param>
        void LoadTreeNodes(ExitCategory category)
        {
            IList<TreeNodeViewModel> children = new List<TreeNodeViewModel>();
            foreach (var item in category.Items)
            {
                // Any item that is not an ExitName is taken as a category and recursed into.
                if (item is ExitName)
                {
                    children.Add(new ExitTreeNodeModel(item as ExitName, this));
                }
                else
                {
                    children.Add(new ExitTreeNodeModel(item as ExitCategory, this));
                }
            }
            // Only category nodes assign children. File nodes keep a null Children collection.
            _children = new ReadOnlyCollection<TreeNodeViewModel>(children);
        }

        /// <summary>
        /// Get/set the tree node name
        /// </summary>
        public string Name
        {
            get
            {
                if (_element == null)
                {
                    // Placeholder text for a node that has no element.
                    return "###";
                }

                return _element.Name;
            }
            set
            {
                // Renaming a node without an element is silently ignored.
                if (_element != null)
                {
                    _element.Name = value;
                }
            }
        }

        public ExitName Command
        {
            get => _command;
            set => _command = value;
        }
    }
}
