/*
 * Groups child actions under one action: it accepts a selection only if every child does, and
 * passes PrepareToShow on to each child in order. The children sit in a private list that callers
 * can fill, clear, sort by group through BaseAction's CompareTo, and read as a copied array.
 */
using System.Collections.Generic;
using System.Linq;
using SyreLio.Controller.Action;

namespace SyreLio.Core.UI.Actions
{
    public abstract class CompositeAction : BaseAction
    {
        private readonly List<IAction> actions = new List<IAction>();

        protected CompositeAction(System.Type selectionType)
            : base(selectionType)
        {
        }

        protected CompositeAction(string name, System.Type selectionType)
            : base(name, selectionType)
        {
        }

        /// <summary>
        /// Add the specified action to the composite.
        /// Exception if the action is already registered
        /// </summary>
        /// <param name="action">the action to add</param>
        public void RegisterAction(IAction action)
        {
            // Contains uses the action's Equals, so registering an equal action a second time
            // throws instead of adding it.
            if (actions.Contains(action))
                throw new System.InvalidOperationException("action is already exported");
            actions.Add(action);
        }

        /// <summary>
        /// This overload overwrites the action's group and adds it without the duplicate check of
        /// the single-argument form.
        /// </summary>
        public void RegisterAction(IAction action, string group)
        {
            action.Group = group;
            actions.Add(action);
        }

        public void ClearActions()
        {
            actions.Clear();
        }

        public void SortActions()
        {
            actions.Sort();
        }

        public IAction[] Actions
        {
            get { return actions.ToArray(); }
        }

        public override bool Accept(ISelection selection)
        {
            // An empty composite accepts every selection, null included, because the loop has
            // nothing to reject.
            for (int i = 0; i < actions.Count; ++i)
            {
                IAction action = actions[i];
                if (!action.Accept(selection))
                    return false;
            }
            return true;
        }

        public override void Invoke(ISelection selection)
        {
        }

        public override void PrepareToShow(ISelection selection)
        {
            foreach (IAction action in actions)
                action.PrepareToShow(selection);
        }
    }
}
