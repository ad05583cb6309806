/*
 * Event data carrying the activity being replaced and the one replacing it.
 */
using System;
using SyreLio.Activity.Model;

namespace SyreLio.Workspace.Model
{
    public class ActivityChangeEventArgs : EventArgs
    {
        public IActivityModel OldActivity;
        public IActivityModel NewActivity;
    }
}
