/*
 * When triggered, sets PropertiesList to null on the p and p1 members of the associated
 * AxisParametersToolView. The cast gives the null the property's collection type.
 */
using System.Collections.ObjectModel;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using System.Windows.Interactivity;

namespace SyreLio.View.Tools.Drive.Actions
{
    public class ClearPropertyGridAction : TriggerAction<AxisParametersToolView>
    {
        protected override void Invoke(object parameter)
        {
            AssociatedObject.p.PropertiesList = (ObservableCollection<IPropItem>)null;
            AssociatedObject.p1.PropertiesList = (ObservableCollection<IPropItem>)null;
        }
    }
}
