/*
 * Accepts a selection only when its selected object is of SelectedObjectType or of a type derived
 * from or implementing it.
 */
using System;

namespace SyreLio.Controller.Action
{
    public class SelectionFilter : ISelectionFilter
    {
        public SelectionFilter()
        {
        }

        public SelectionFilter(Type selectedObjectType)
        {
            SelectedObjectType = selectedObjectType;
        }
        public Type SelectedObjectType { get; set; }

        public bool Accept(ISelection selection)
        {
            // A null selection, a null object or an unset type each reject, so the parameterless
            // constructor gives a filter that rejects everything until the type is set.
            if (selection == null)
                return false;
            if (selection.SelectedObject == null)
                return false;
            if (SelectedObjectType == null)
                return false;
            // For example, with typeof(object) any non-null object passes, while with
            // typeof(string) a boxed int is rejected.
            return SelectedObjectType.IsAssignableFrom(selection.SelectedObject.GetType());
        }
    }
}
