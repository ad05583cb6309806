/*
 * Holds a serializable list of watch pairs and funnels every change into the OnWatchModelChanged
 * event: additions and removals as ListChange, renames as Name, and whatever a subscribed pair
 * raises itself. The model subscribes to a pair when it is added or when a whole list is assigned
 * through WacthList. Both events are marked NonSerialized, so binary serialization of the model
 * leaves out their subscribers.
 */
using System;
using System.Xml.Serialization;
using System.Xml;

using SyreLio.Core.Base.Collections;
using SyreLio.DriveProgramming.Model.Interface;
using SyreLio.Core.Programs;

namespace SyreLio.DriveProgramming.Model
{
    [Serializable()]
    public class WatchModel : IWatchModel
    {
        public delegate void WatchModelLoaded(WatchModel model);
        [field: NonSerialized()]
        public event WatchModelLoaded OnWatchModelLoaded;

        [field: NonSerialized()]
        public event WatchPair.WatchPairChanged OnWatchModelChanged;

        private SerializableList<WatchPair> _watchList;
        XmlWriterSettings settings = new XmlWriterSettings();

        public WatchModel()
        {
            settings.Indent = true;
            settings.NewLineHandling = NewLineHandling.Entitize; 
            settings.NewLineOnAttributes = true; 
            settings.OmitXmlDeclaration = true; 
            _watchList = new SerializableList<WatchPair>();
        }

        [XmlElement]
        public SerializableList<WatchPair> WacthList
        {
            get { return _watchList; }
            // Null pairs are skipped and a null list is stored as is. Removing the handler before
            // adding it keeps exactly one subscription per pair when the same pair arrives again,
            // because delegates to the same method and target compare equal.
            set
            {
                _watchList = value;
                if (_watchList == null) return;
                foreach (WatchPair pair in _watchList)
                {
                    if (pair == null) continue;
                    pair.OnWatchPairChanged -= new WatchPair.WatchPairChanged(pair_OnWatchPairChanged);
                    pair.OnWatchPairChanged += new WatchPair.WatchPairChanged(pair_OnWatchPairChanged);
                }
            }
        }

        #region IWatchModel Members

        /// <summary>
        /// Delegates to RemovePair and returns true whether or not the pair was in the list.
        /// </summary>
        public bool RemoveWatchItem(WatchPair wp)
        {
            RemovePair(wp);
            return true;
        }

        /// <summary>
        /// A null argument is ignored. There is no duplicate check, so adding the same pair twice
        /// lists it twice and subscribes twice, and each of its changes is then relayed twice.
        /// </summary>
        public void AddWatchItem(WatchPair Variable)
        {
            if (Variable == null) return;
            Variable.OnWatchPairChanged += new WatchPair.WatchPairChanged(pair_OnWatchPairChanged);
            _watchList.Add(Variable);
            if (OnWatchModelChanged != null)
                OnWatchModelChanged(Variable, WatchPairChangeType.ListChange);
        }

        /// <summary>
        /// Relays each change a subscribed pair reports to the model's listeners, with the pair and
        /// change type unchanged.
        /// </summary>
        void pair_OnWatchPairChanged(WatchPair pair, WatchPairChangeType change)
        {
            if (OnWatchModelChanged != null)
                OnWatchModelChanged(pair, change);

        }

        #endregion

        #region IWatchModel Members


        /// <summary>
        /// The event fires only when Remove found the pair; the model's handler on that pair is not
        /// detached here.
        /// </summary>
        public void RemovePair(WatchPair pair)
        {
            if ( _watchList.Remove(pair))
                if (OnWatchModelChanged!=null)
                    OnWatchModelChanged(pair, WatchPairChangeType.ListChange);
        }

        /// <summary>
        /// A null variable is ignored. The name is set directly and a Name change is raised even
        /// when the pair is not in this model's list.
        /// </summary>
        public void RenameVariable(WatchPair variable, string value)
        {
            if (variable == null) return;
            variable.VariableName = value;
            if (OnWatchModelChanged != null)
                OnWatchModelChanged(variable, WatchPairChangeType.Name);
        }

        #endregion
    }
}
