/*
 * Describes an action that carries display data (name, group, description, image), enabled and
 * selected flags and a selection filter. It offers methods to invoke it, test it against a
 * selection and prepare it for a selection.
 */
using System.Drawing;

namespace SyreLio.Controller.Action
{
    public interface IAction : System.IComparable, IActionBase
    {
        string Name { get; set; }

        string Group { get; set; }

        string Description { get; set; }

        Image Image { get; set; }

        bool Enabled { get; set; }

        bool Selected { get; set; }

        ISelectionFilter Filter { get; set; }

        void Invoke(ISelection selection);

        bool Accept(ISelection selection);

        void PrepareToShow(ISelection selection);

    }
}
