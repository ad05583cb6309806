/*
 * Declares a serializable watch list of variable pairs, exposed as WacthList, with add and remove
 * operations; remove reports a bool result.
 */
using SyreLio.Core.Base.Collections;
using SyreLio.DriveProgramming.Model;
using SyreLio.Core.Messages;
using SyreLio.Core.Programs;


namespace SyreLio.DriveProgramming.Model.Interface
{
    public interface IWatchModel
    {
        SerializableList <WatchPair> WacthList { get; }

        bool RemoveWatchItem(WatchPair wp);
        void AddWatchItem(WatchPair Variable);
    }
}
