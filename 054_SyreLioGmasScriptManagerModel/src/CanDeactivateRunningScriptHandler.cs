using System;
using System.Linq;

namespace SyreLio.GmasScriptManager.Model
{
    /// <summary>
    /// Asks from the view model whether the views that ask this question are able to deactivate now or not.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">Empty event argument.</param>
    /// <returns>True if it's possible to deactivate now, false otherwise - duo to some running operation such as run a script or upload a program.</returns>
    public delegate bool CanDeactivateRunningScriptHandler(object sender, EventArgs e);
}
