/*
 * Wraps script command categories and commands as nodes of the command tree. The category
 * constructor builds a child node for each item and recurses into subcategories, so building a
 * root node builds its whole subtree with parent links set. Command nodes keep both the element
 * and the command and get no children here. GetSelected lets the tree find the selected node, and
 * HelpKey picks a help topic from the node's command.
 */
namespace SyreLio.GmasScriptManager.ViewModel.CommandTree
{
    #region using

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using SyreLio.GmasScriptManager.Model;
    using SyreLio.GmasScriptManager.Model.Commands;
    using SyreLio.Core.Base.Elements;
    using SyreLio.Controls.ViewModel;
    using SyreLio.Core.Model;

    #endregion // using

    /// <summary>
    /// Command tree node is either a command category, a command or a sub category
    /// </summary>
    public class CommandTreeNodeModel : TreeNodeViewModel, IHelpService
    {
        /// <summary>
        /// _element is the category or command whose name is shown, while _command is set only for
        /// command nodes and decides HelpKey.
        /// </summary>
        private NamedElement _element;
        private ScriptCommand _command;

        /// <summary>
        /// Add Root nodes
        /// </summary>
        /// <param name="category">top category</param>
        public CommandTreeNodeModel(ScriptCommandCategory category)
            : this(category, null)
        {
        }

        /// <summary>
        /// Adds sub nodes
        /// </summary>
        /// <param name="category">current category</param>
        /// <param name="parent">parent category of current category</param>
        public CommandTreeNodeModel(ScriptCommandCategory category, CommandTreeNodeModel parent)
            : base(parent)
        {
            this._element = category;

            List<TreeNodeViewModel> subNodes = new List<TreeNodeViewModel>();
            foreach (IScriptCommandItem item in category.Items)
            {
                // Any item that is not a command is treated as a subcategory and recursed into,
                // with this node as its parent.
                if (item is ScriptCommand)
                {
                    subNodes.Add(new CommandTreeNodeModel(item as ScriptCommand, this));
                }
                else
                {
                    subNodes.Add(new CommandTreeNodeModel(item as ScriptCommandCategory, this));
                }
            }

            // Children are fixed once built. A category with no items gets an empty collection,
            // which the search's IsHeader treats as a leaf.
            this._children = new ReadOnlyCollection<TreeNodeViewModel>(subNodes);
        }

        public CommandTreeNodeModel(ScriptCommand command, CommandTreeNodeModel parent)
            : base(parent)
        {
            this._element = command;
            this._command = command;
        }

        #region Properties

        /// <summary>
        /// Gets/Sets name of node
        /// This will appear in the category or command tree
        /// </summary>
        public string Name
        {
            get
            {
                if (this._element == null) return "###"; // for UI development purposes
                return this._element.Name;
            }

            set
            {
                // Setting Name writes through to the category or command itself. When there is no
                // element, the value is dropped.
                if (this._element != null)
                {
                    this._element.Name = value;
                }
            }
        }

        /// <summary>
        /// Gets/Sets the command associated with this node
        /// This will instruct the editor regarding what to produce when double clicked
        /// </summary>
        public ScriptCommand Command
        {
            get
            {
                return this._command;
            }

            set
            {
                this._command = value;
            }
        }

        #endregion

        /// <summary>
        /// Pre-order depth-first search: this node is checked before its children, and the first
        /// selected node found is returned.
        /// </summary>
        public CommandTreeNodeModel GetSelected()
        {
            if (this.IsSelected)
            {
                return this;
            }

            if (Children != null)
            {
                foreach (CommandTreeNodeModel child in Children)
                {
                    var node = child.GetSelected();
                    if (node != null)
                    {
                        return node;
                    }
                }
            }

            return null;
        }


        #region IHelpService Members

        public string HelpKey
        {
            get
            {
                // A function block command with a non-blank FunctionBlockName maps to "IEC_" plus
                // that name, so "MC_Move" gives "IEC_MC_Move". A blank name falls through to the
                // generic command topic.
                FunctionBlockCommand functionBlockCommand = Command as FunctionBlockCommand;
                if (functionBlockCommand != null)
                {
                    string functionName = (Command as FunctionBlockCommand).FunctionBlockName;
                    if (!String.IsNullOrWhiteSpace(functionName))
                    {
                        return String.Format("IEC_{0}", functionName);
                    }
                }

                // Any other command uses the single-axis commands topic. Category nodes have no
                // command and get the general editing-area topic.
                if (this.Command != null)
                {
                    return "GMASScriptManagerSingleAxisCommands";
                }
                else
                {
                    return "GMASScriptManagerScriptEditingArea"; // General help
                }
            }
        }

        #endregion
    }
}
