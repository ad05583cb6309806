/*
 * Bundles a tool ID with its floating tool model, so both can be passed as one floating window
 * command parameter.
 */
using SyreLio.Settings.Model;

namespace SyreLio.Ribbons.ViewModel.FloatingTools
{
    public class FloatingWindowCommandParameter
    {
        public string ToolId { get; set; }

        public FloatingToolModel FloatingModel { get; set; }

        public FloatingWindowCommandParameter(string toolId, FloatingToolModel floatingModel)
        {
            ToolId = toolId;
            FloatingModel = floatingModel;
        }
    }
}
