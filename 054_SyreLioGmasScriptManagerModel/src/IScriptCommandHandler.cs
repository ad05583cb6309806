using System.Collections.ObjectModel;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Target.Model;

namespace SyreLio.GmasScriptManager.Model
{
    /// <summary>
    /// This interface is used to run commands in additional programming languages that are plugged in.
    /// </summary>
    public interface IScriptCommandHandler
    {      
        /// <summary>
        /// Executes the specified property list.
        /// </summary>
        /// <param name="propertyList">The property list.</param>
        /// <param name="gmasTarget">The GMAS target.</param>
        void Execute(Collection<IPropItem> propertyList, ITargetModel gmasTarget);
    }
}
