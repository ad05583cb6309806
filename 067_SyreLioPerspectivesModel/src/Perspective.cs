/*
 * Holds one saved screen layout: a ToolLayout value, splitter positions and flags, and a list of
 * tool model names by pane index, where an empty string marks an empty pane. The perspective
 * listens to its PerspectiveToolsList and turns item changes and clears into ToolsChanged. It
 * cancels adds once the list reaches MaxToolCount, and it turns removals into blanking the slot so
 * pane indexes stay put. The ToolLayout setter and CopyFrom set _updating while they rework the
 * list, so no ToolsChanged fires meanwhile, and then raise LayoutChanged once at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using SyreLio.Core.Base.Collections;
using SyreLio.Core.UI.ToolContainer;
using Common.Logging;
namespace SyreLio.Perspectives.Model
{
    /// <summary>
    /// A model of a graphical layout of a set of tools docking sites
    /// and the splitters dimensions.
    /// </summary>
    [Serializable]
    public class Perspective : IPerspective
    {
        /// <summary>
        /// Decides MaxToolCount through ToolsLayoutCount, so it caps how many tool slots the list
        /// may hold.
        /// </summary>
        private ToolLayout _layout;

        private bool _fixedSplitter;
        private bool _default;
        /// <summary>
        /// Set during the bulk changes in the ToolLayout setter and CopyFrom; while it is true,
        /// OnToolsChanged and OnLayoutChanged raise nothing.
        /// </summary>
        bool _updating;

        private bool _isMainToolOnMaxWidth = false;
        private bool _isMainToolOnMaxHeight = false;

        private double _posMain;
        private double _posLeft = 0;
        private double _posTop;
        private double _posRight = 0;
        private double _posBottom = 0;

        /// <summary>
        /// Gets and sets an indication of Updating.
        /// </summary>
        [XmlIgnore]
        public bool Updating { get { return _updating; } set { _updating = value; } }

        /// <summary>
        /// All of the tools in this layout.
        /// </summary>
        private PerspectiveToolsList _tools = new PerspectiveToolsList(4);

        private double _posHorizontalMain = 0;

        /// <summary>
        /// Initializes a new instance of the Perspective class.
        /// </summary>
        public Perspective()
        {
            // Hooks the four-slot list made by the field initializer, so its edits raise
            // ToolsChanged and its add and remove requests pass through _tools_ItemChanging.
            SubscribeToToolsListEvents(true);
        }


        /// <summary>
        /// Initializes a new instance of the Perspective class.
        /// </summary>
        /// <param name="layout"></param>
        public Perspective(ToolLayout layout)
            : this()
        {
            // Writes the field directly and bypasses the ToolLayout setter, so the list keeps its
            // four empty slots and no LayoutChanged is raised.
            _layout = layout;
        }

        #region New property

        /// <summary>
        /// Gets and sets layout of the perspective.
        /// </summary>
        [XmlAttribute]
        public ToolLayout ToolLayout
        {
            get
            {
                return _layout;
            }
            set
            {
                // Suppresses ToolsChanged while slots are rebuilt or removed below, so listeners
                // see a single LayoutChanged at the end.
                _updating = true;

                _layout = value;
                int newMax = ToolsLayoutCount.GetMaxToolcount(_layout);
                // Growing case: the list is swapped for a fresh four-slot list and the old names
                // are copied back by index. For example, two old entries land in slots 0 and 1,
                // and slots 2 and 3 stay empty.
                if (_tools.Count < newMax)
                {
                    PerspectiveToolsList tools = _tools;
                    // Handlers come off the old list before it is replaced, so it no longer drives
                    // this perspective's events.
                    SubscribeToToolsListEvents(false);
                    _tools = new PerspectiveToolsList(4);
                    SubscribeToToolsListEvents(true);
                    for (int i = 0; i < tools.Count; i++)
                    {
                        _tools[i] = tools[i];
                    }
                }
                else if (_tools.Count > newMax)
                {
                    // Shrinking case: entries are removed from the end so lower indexes stay
                    // valid. For example, with 4 slots and newMax 2, index 3 goes first and then
                    // index 2.
                    for (int i = _tools.Count - 1; i >= newMax; i--)
                    {
                        _tools.RemoveAt(i);
                    }
                }

                _updating = false;
                // Must come after _updating is cleared, because OnLayoutChanged does nothing while
                // the flag is set.
                OnLayoutChanged();
            }
        }


        /// <summary>
        /// Carries the current layout in LayoutEventArgs once the ToolLayout setter or CopyFrom
        /// finishes.
        /// </summary>
        public event LayoutDelegate LayoutChanged;


        [XmlAttribute]
        public bool FixedSplitter
        {
            get { return _fixedSplitter; }
            set { _fixedSplitter = value; }
        }

        [XmlAttribute]
        public bool Default
        {
            get { return _default; }
            set { _default = value; }
        }

        #endregion


        [XmlAttribute]
        public virtual bool IsMainToolOnMaxWidth
        {
            get { return _isMainToolOnMaxWidth; }
            set { _isMainToolOnMaxWidth = value; }
        }

        [XmlAttribute]
        public virtual bool IsMainToolOnMaxHeight
        {
            get { return _isMainToolOnMaxHeight; }
            set { _isMainToolOnMaxHeight = value; }
        }

        [XmlAttribute]
        public virtual double VerticalSplitterPosition
        {
            get { return _posMain; }
            set { _posMain = value; }
        }

        [XmlAttribute]
        public virtual double LeftSplitterPosition
        {
            get { return _posLeft; }
            set { _posLeft = value; }
        }

        [XmlAttribute]
        public virtual double TopSplitterPosition
        {
            get { return _posTop; }
            set { _posTop = value; }
        }

        [XmlAttribute]
        public virtual double RightSplitterPosition
        {
            get { return _posRight; }
            set { _posRight = value; }
        }

        [XmlAttribute]
        public virtual double BottomSplitterPosition
        {
            get { return _posBottom; }
            set { _posBottom = value; }
        }

        [XmlAttribute]
        public double HorizontalSplitterPosition
        {
            get { return _posHorizontalMain; }
            set { _posHorizontalMain = value; }
        }

        [XmlIgnore]
        public int MaxToolCount
        {
            // Recomputed on each read from the current layout, so it follows ToolLayout changes;
            // _tools_ItemChanging uses it to cap adds.
            get { return ToolsLayoutCount.GetMaxToolcount(_layout); }
        }


        /// <summary>
        /// Overwrites an existing slot, so index must already be within the list. It then raises
        /// ToolsChanged itself, unless _updating is set.
        /// </summary>
        public void AssignTool(int index, string toolModelName)
        {
            _tools[index] = toolModelName;
            OnToolsChanged(EventArgs.Empty);
        }

        [XmlIgnore]
        public int[] EmptyPanes
        {
            // Collects the indexes of null or empty names in ascending order; for example, tools
            // {"A", "", "B", ""} yield [1, 3].
            get
            {
                var emptyIndexes = new List<int>();
                for (int i = 0; i < _tools.Count; i++)
                {
                    if (string.IsNullOrEmpty(_tools[i]))
                    {
                        emptyIndexes.Add(i);
                    }
                }
                return emptyIndexes.ToArray();
            }
        }


        /// <summary>
        /// Copies the layout, both flags and the six splitter positions from other; the two
        /// IsMainToolOnMax flags keep their current values.
        /// </summary>
        public void CopyFrom(IPerspective other)
        {
            _updating = true;
            // Assigned to the field, not through the ToolLayout setter, so no slot resizing
            // happens; the slots come from other.Tools instead.
            _layout = other.ToolLayout;
            _default = other.Default;
            _fixedSplitter = other.FixedSplitter;
            _posBottom = other.BottomSplitterPosition;

            _posHorizontalMain = other.HorizontalSplitterPosition;
            _posLeft = other.LeftSplitterPosition;
            _posMain = other.VerticalSplitterPosition;
            _posRight = other.RightSplitterPosition;
            _posTop = other.TopSplitterPosition;
            SubscribeToToolsListEvents(false);
            // A new list is built from other.Tools, so later edits to one perspective's list leave
            // the other's untouched; the handlers move to the new list.
            _tools = new PerspectiveToolsList(other.Tools);
            SubscribeToToolsListEvents(true);

            _updating = false;

            // One LayoutChanged covers the whole copy; ToolsChanged is not raised here.
            OnLayoutChanged();
        }


        
        /// <summary>
        /// Any negative or past-the-end index counts as empty instead of throwing, because the
        /// range checks short-circuit before the indexer is read.
        /// </summary>
        public bool IsEmptyPane(int index)
        {
            return index <= -1 || index >= _tools.Count || string.IsNullOrEmpty(_tools[index]);
        }


        /// <summary>
        /// Occurse when the any of the tools configuration changes.
        /// </summary>
        public event EventHandler ToolsChanged;

        /// <summary>
        /// Raises the ToolsChanged event unless an update is in progress.
        /// </summary>
        public void OnToolsChanged(EventArgs e)
        {
            // A handler's exception is logged, not rethrown, so the code that changed the list
            // carries on.
            if (_updating == false)
            {
                try
                {
                    if (ToolsChanged != null)
                    {
                        ToolsChanged(this, e);
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Exception when throwing ToolsChanged", ex);
                }
            }
        }

        private void OnLayoutChanged()
        {
            // Same suppression and exception logging as OnToolsChanged; the args carry the current
            // _layout.
            if (_updating == false)
            {
                if (LayoutChanged != null)
                {
                    try
                    {
                        var args = new LayoutEventArgs();
                        args.Layout = _layout;

                        LayoutChanged(this, args);
                    }
                    catch (Exception ex)
                    {
                        log.Error("Exception when throwing LayoutChanged", ex);
                    }
                }
            }
        }



        /// <summary>
        /// All the tools in this layout.
        /// </summary>
        public PerspectiveToolsList Tools
        {
            get { return _tools; }
            set
            {
                // This uses PerspectiveToolsList's overloaded ==, which compares contents. A list
                // holding the same names in the same order is therefore not swapped in, and the
                // old list keeps its subscriptions.
                if (_tools != value)
                {
                    SubscribeToToolsListEvents(false);
                    _tools = value;
                    SubscribeToToolsListEvents(true);

                }
            }
        }

        /// <summary>
        /// Determine if this perspective is equal to the pased obj.
        /// Overides the obj.Equals().
        /// </summary>
        /// <param name="obj">pased obj to compare to</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // The is test accepts Perspective and any subclass.
            if (obj == null || !(obj is Perspective))
                return false;

            var other = (Perspective)obj;

            // Splitter positions are doubles compared with exact ==, so any difference at all
            // makes the perspectives unequal.
            bool isEqual = this._layout == other._layout &&
                this._default == other._default &&
                this._fixedSplitter == other._fixedSplitter &&
                this._posHorizontalMain == other._posHorizontalMain &&
                this._posMain == other._posMain &&
                this._posLeft == other._posLeft &&
                this._posTop == other._posTop &&
                this._posRight == other._posRight &&
                this._posBottom == other._posBottom;

            if (isEqual)
                isEqual = CompareTools(other._tools);

            return isEqual;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }




        /// <summary>
        /// Handlers must be added and removed on the same list instance, so every place that
        /// replaces _tools unsubscribes first and subscribes after. The null check covers a Tools
        /// setter given null.
        /// </summary>
        private void SubscribeToToolsListEvents(bool subscribe)
        {
            if (_tools != null)
            {
                if (subscribe)
                {
                    _tools.ItemChanged += _tools_ItemChanged;
                    _tools.Cleared += _tools_Cleared;
                    _tools.ItemChanging += _tools_ItemChanging;
                }
                else
                {
                    _tools.ItemChanged -= _tools_ItemChanged;
                    _tools.Cleared -= _tools_Cleared;
                    _tools.ItemChanging -= _tools_ItemChanging;
                }
            }
        }

        /// <summary>
        /// Counts must match before names are compared index by index with Equals.
        /// </summary>
        private bool CompareTools(PerspectiveToolsList perspectiveToolsList)
        {
            if (_tools.Count != perspectiveToolsList.Count)
                return false;

            for (int i = 0; i < _tools.Count; i++)
            {
                if (_tools[i].Equals(perspectiveToolsList[i]) == false)
                    return false;
            }

            return true;
        }

        public static bool operator ==(Perspective p1, Perspective p2)
        {
            // The casts to Object make these null checks reference comparisons, so they do not
            // recurse into this operator.
            if ((Object)p1 == null && (Object)p2 == null)
                return true;

            if ((Object)p1 == null || (Object)p2 == null)
                return false;

            return p1.Equals(p2);
        }

        public static bool operator !=(Perspective p1, Perspective p2)
        {
            return !(p1 == p2);
        }


        private void _tools_Cleared(object sender, EventArgs e)
        {
            OnToolsChanged(EventArgs.Empty);
        }

        private void _tools_ItemChanged(object sender, CollectionItemChangedEventArgs<string> e)
        {
            OnToolsChanged(EventArgs.Empty);
        }

        
        /// <summary>
        /// An add is cancelled when the list already holds MaxToolCount entries; with a limit of 4
        /// and 4 slots, a fifth add is rejected. A remove is always cancelled: the first slot
        /// holding the removed name is set to empty instead, so the other tools keep their pane
        /// indexes.
        /// </summary>
        private void _tools_ItemChanging(object sender, CollectionItemChangingEventArgs<string> e)
        {
            if (e.Action == CollectionItemAction.Add)
            {
                if (_tools.Count >= MaxToolCount)
                {
                    e.Cancel = true;
                }
            } 
            else if (e.Action == CollectionItemAction.Remove)
            {
                int index = _tools.IndexOf(e.OldItem);
                if (index > -1 && index < _tools.Count)
                {
                    _tools[index] = string.Empty;
                }
                e.Cancel = true;
            } 
        }

        /// <summary>
        /// Used by OnToolsChanged and OnLayoutChanged to record exceptions thrown by event
        /// handlers.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(Perspective));
    }
}
