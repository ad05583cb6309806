/*
 * Event argument types that each carry one payload: a list of strings, a string, an activity model
 * or a perspective.
 */
using System;
using System.Collections.Generic;
using SyreLio.Activity.Model;
using SyreLio.Perspectives.Model;

namespace SyreLio.View.Model
{
    public class StringListEventArgs : EventArgs
    {
        /// <summary>
        /// The list is set through the property after construction; nothing here initialises it.
        /// </summary>
        public List<string> StringList { get; set; }

    }

    public class StringEventArgs : EventArgs
    {
        public string Str { get; set; }
    }

    public class ActivityEventArgs : EventArgs
    {
        public IActivityModel activity { get; set; }
    }
    public class PerspectiveEventArgs : EventArgs
    {
        public Perspective perspective { get; set; }
    }
}
