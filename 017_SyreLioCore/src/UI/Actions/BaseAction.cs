/*
 * Supplies the shared state of a selection-driven action: a selection filter built from a type, an
 * upper-cased group name, a description, an image and enabled and selected flags. Accept defers to
 * the filter, and CompareTo orders actions by group, so sorting a list of actions clusters them by
 * group. Subclasses supply Invoke and may override Accept and PrepareToShow.
 */
using System.Drawing;
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Elements;

namespace SyreLio.Core.UI.Actions
{
    public abstract class BaseAction : BaseElement, IAction, System.IComparable, IActionBase
    {
        protected BaseAction(System.Type selectionType)
        {
            Filter = new SelectionFilter(selectionType);
            // Constructors that take no group put the action in the group "ZZ".
            Group = "ZZ";
            Selected = false;
            Enabled = true;
        }

        protected BaseAction(string name, System.Type selectionType)
            : base(name)
        {
            Filter = new SelectionFilter(selectionType);
            Group = "ZZ";
            Selected = false;
            Enabled = true;
        }

        protected BaseAction(string name, string description, System.Type selectionType)
            : base(name)
        {
            Filter = new SelectionFilter(selectionType);
            Group = "ZZ";
            Description = description;
            Selected = false;
            Enabled = true;
        }

        protected BaseAction(string name, string description, string group, System.Type selectionType)
            : base(name)
        {
            Filter = new SelectionFilter(selectionType);
            Group = group;
            Description = description;
            Selected = false;
            Enabled = true;
        }

        protected BaseAction(string name, string description, string group, System.Type selectionType, Image image)
            : base(name)
        {
            Filter = new SelectionFilter(selectionType);
            Group = group;
            Description = description;
            Image = image;
            Selected = false;
            Enabled = true;
        }

        #region IAction Members
        private string group;
        public string Group
        {
            get { return group; }
            // Group is stored upper-cased, so CompareTo ignores the case a group was given in;
            // assigning null throws here.
            set { group = value.ToUpper(); }
        }

        public string Description { get; set; }

        public Image Image { get; set; }

        public bool Enabled { get; set; }

        public bool Selected { get; set; }

        public abstract void Invoke(ISelection selection);

        public ISelectionFilter Filter { get; set; }

        public virtual bool Accept(ISelection selection)
        {
            // A null selection is rejected before it reaches the filter.
            if (selection == null) return false;
            return Filter.Accept(selection);
        }

        public virtual void PrepareToShow(ISelection selection)
        {
        }


        #endregion

        #region IActionBase Members
        public void Execute()
        {
        }

        #endregion

        #region IComparable Members

        public int CompareTo(object obj)
        {
            IAction r = obj as IAction;
            // Any object that is not an IAction compares as -1, so this action orders before it.
            if (r == null) return -1;
            return Group.CompareTo(r.Group);
        }

        #endregion
    }
}
