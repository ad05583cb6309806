/*
 * Exposes an observable, replaceable collection of output messages, typed as object.
 */
using System.Collections.ObjectModel;

using SyreLio.Core.Messages;

namespace SyreLio.DriveProgramming.Model.Interface
{
    public interface IOutputModel
    {
        ObservableCollection<object> Messages { get; set; }
    }
}
