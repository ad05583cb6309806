/*
 * Callback signature that carries a single integer, such as a count of checked boxes.
 */
namespace SyreLio.Ribbons.ViewModel.PerspectiveButtonPanels {
    public delegate void SelectedCheckBoxChanged(int num);
}
