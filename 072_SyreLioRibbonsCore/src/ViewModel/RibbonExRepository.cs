using System;
using System.Collections.Generic;
using SyreLio.Core.Base;

namespace SyreLio.Ribbons.Core.ViewModel
{
    /// <summary>
    /// Process-wide registry of the ribbon view models. Ribbons are created from the object
    /// definitions (each a new instance, then Init) and one instance per type is kept; the
    /// definitions' "RibbonTypesByToolID" says which ribbon types each tool shows.
    /// </summary>
    public class RibbonExRepository
    {
        private const string RIBBON_TYPES_BY_TOOL_ID = "RibbonTypesByToolID";

        private static RibbonExRepository _instance;
        private static object syncRoot = new object();
        private IDictionary<string, List<Type>> _ribbonTypesByToolID;
        // The ribbon of each type whose Init runs: a GetRibbon of that type reached from its Init gets it.
        private readonly Dictionary<Type, RibbonViewModelBase> _ribbonsBeingMade = new Dictionary<Type, RibbonViewModelBase>();

        private RibbonExRepository()
        {
            Ribbons = new Dictionary<Type, RibbonViewModelBase>();
        }

        public static RibbonExRepository Instance
        {
            get { return GetInstance(); }
        }

        public static RibbonExRepository GetInstance()
        {
            lock (syncRoot)
            {
                if (_instance == null)
                    _instance = new RibbonExRepository();

                return _instance;
            }
        }

        /// <summary>
        /// The kept ribbon of each type; the indexer throws for a type that was never asked for.
        /// </summary>
        public Dictionary<Type, RibbonViewModelBase> Ribbons { get; private set; }

        /// <summary>
        /// The ribbon to show for the type: the kept one for a singleton ribbon, else a new one.
        /// Null when the definitions hold no ribbon of the type.
        /// </summary>
        public RibbonViewModelBase GetRibbon(Type type)
        {
            RibbonViewModelBase ribbon;
            if (type == null)
                return null;

            if (Ribbons.TryGetValue(type, out ribbon) && ribbon.IsSingletoneRibbon || _ribbonsBeingMade.TryGetValue(type, out ribbon))
                return ribbon;

            ribbon = CreateRibbon(type);
            if (ribbon != null && !Ribbons.ContainsKey(type))
                Ribbons.Add(type, ribbon);

            return ribbon;
        }

        /// <summary>
        /// A new ribbon of the type for a floating tool window; it is not kept.
        /// </summary>
        public RibbonViewModelBase GetFloatingRibbon(Type type)
        {
            return CreateRibbon(type);
        }

        /// <summary>
        /// The kept ribbons of the types the tool shows, in their order; empty for a tool that
        /// shows none.
        /// </summary>
        public IList<RibbonViewModelBase> GetRibbonsByToolID(string toolID)
        {
            List<RibbonViewModelBase> ribbons = new List<RibbonViewModelBase>();
            List<Type> types;

            if (_ribbonTypesByToolID == null)
                _ribbonTypesByToolID = ClassFactory.Instance.GetObject(RIBBON_TYPES_BY_TOOL_ID) as IDictionary<string, List<Type>>;

            if (toolID != null && _ribbonTypesByToolID != null && _ribbonTypesByToolID.TryGetValue(toolID, out types))
            {
                foreach (Type type in types)
                {
                    RibbonViewModelBase ribbon;
                    if (!Ribbons.TryGetValue(type, out ribbon))
                        ribbon = GetRibbon(type);
                    if (ribbon != null)
                        ribbons.Add(ribbon);
                }
            }

            return ribbons;
        }

        private RibbonViewModelBase CreateRibbon(Type type)
        {
            RibbonViewModelBase ribbon = type == null ? null : ClassFactory.Instance.GetObject(type) as RibbonViewModelBase;
            if (ribbon != null)
            {
                _ribbonsBeingMade[type] = ribbon;
                try
                {
                    ribbon.Init();
                }
                finally
                {
                    _ribbonsBeingMade.Remove(type);
                }
            }

            return ribbon;
        }
    }
}
