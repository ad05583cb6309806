/*
 * An ICommand that also carries a settable IToolModel reference.
 */
using System.Windows.Input;

namespace SyreLio.Tools.Model
{
    public interface ICommandWithToolModel : ICommand
    {
        IToolModel ToolModel { get; set; }
    }
}
