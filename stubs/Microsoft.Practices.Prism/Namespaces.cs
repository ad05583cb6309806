// Stand-in for Prism 4 (Microsoft.Practices.Prism): the root, Logging and Regions namespaces, which
// the program's files import without calling anything in them; one small type each.
using System;

namespace Microsoft.Practices.Prism
{
    /// <summary>An object that knows whether it is active.</summary>
    public interface IActiveAware
    {
        bool IsActive { get; set; }

        event EventHandler IsActiveChanged;
    }
}

namespace Microsoft.Practices.Prism.Logging
{
    public enum Category { Debug, Exception, Info, Warn }

    public enum Priority { None, High, Medium, Low }

    /// <summary>A logger.</summary>
    public interface ILoggerFacade
    {
        void Log(string message, Category category, Priority priority);
    }
}

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>A view or view model that says whether its region keeps it when deactivated.</summary>
    public interface IRegionMemberLifetime
    {
        bool KeepAlive { get; }
    }
}
