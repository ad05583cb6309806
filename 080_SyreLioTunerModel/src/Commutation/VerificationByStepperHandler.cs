using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;

namespace SyreLio.Tuner.Model.Commutation
{
    /// <summary>
    /// SC[12] turns the stepper verification of the displacement method on: SC[10], SC[11] and
    /// SC[13] are shown and editable only while it is set.
    /// </summary>
    public class VerificationByStepperHandler : IPropItemChangedHandler
    {
        private static readonly string[] Dependent = { "SC[10]", "SC[11]", "SC[13]" };

        public void Execute(IPropItem changedProperty, Collection<IPropItem> propertyList, out bool refresh)
        {
            bool verification = changedProperty.GetValue() is bool && (bool)changedProperty.GetValue();
            foreach (IPropItem item in propertyList.Where(p => Dependent.Contains(p.Name)))
            {
                item.IsPropertyVisible = verification;
                item.IsReadOnly = !verification;
            }
            refresh = true;
        }
    }
}
