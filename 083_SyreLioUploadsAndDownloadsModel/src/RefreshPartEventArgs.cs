/*
 * Event data holding a part to refresh and a tag; ChangeValues overwrites both in place and
 * returns the same instance so it can be reused.
 */
using System;

namespace SyreLio.UploadsAndDownloads.Model
{
    public class RefreshPartEventArgs : EventArgs
    {
        public LogicPartToRefresh LogicPartToRefresh;

        public object Tag;
        public RefreshPartEventArgs ChangeValues(LogicPartToRefresh logicPartToRefresh, object tag)
        {
            LogicPartToRefresh = logicPartToRefresh;
            Tag = tag;
            return this;
        }

 
    }
}
