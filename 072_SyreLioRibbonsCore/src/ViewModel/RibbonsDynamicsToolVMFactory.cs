using System;
using System.Collections.Generic;
using SyreLio.Core.Base;

namespace SyreLio.Ribbons.Core.ViewModel
{
    /// <summary>
    /// Lends the tool panels that the tools ribbon tabs show. Each kind of ribbon has its own pool:
    /// a panel lent to one ribbon is not lent again until it is returned. The definitions'
    /// "DynamicToolTypesByToolID" says which panel type serves each tool ID.
    /// </summary>
    public class RibbonsDynamicsToolVMFactory
    {
        private const string DYNAMIC_TOOL_TYPES_BY_TOOL_ID = "DynamicToolTypesByToolID";

        private static RibbonsDynamicsToolVMFactory _instance;
        private static readonly object syncRoot = new object();

        private IDictionary<string, Type> _panelTypesByToolID;

        /// <summary>
        /// Free panels of each ribbon type, by tool ID.
        /// </summary>
        private readonly Dictionary<Type, Dictionary<string, Stack<DynamicToolVM>>> _freePanels = new Dictionary<Type, Dictionary<string, Stack<DynamicToolVM>>>();

        /// <summary>
        /// The tool ID each lent panel was borrowed for.
        /// </summary>
        private readonly Dictionary<DynamicToolVM, string> _lentPanels = new Dictionary<DynamicToolVM, string>();

        private RibbonsDynamicsToolVMFactory()
        {
        }

        public static RibbonsDynamicsToolVMFactory Instance
        {
            get
            {
                lock (syncRoot)
                {
                    if (_instance == null)
                    {
                        _instance = new RibbonsDynamicsToolVMFactory();
                    }

                    return _instance;
                }
            }
        }

        /// <summary>
        /// A free panel of the ribbon type's pool for the tool ID, else a new one from the
        /// definitions. Null when no panel type is registered for the tool ID.
        /// </summary>
        public DynamicToolVM BorrowPanel(string toolId, Type ribbonType)
        {
            if (toolId == null)
            {
                return null;
            }

            lock (syncRoot)
            {
                DynamicToolVM panel = null;
                Stack<DynamicToolVM> free = GetFreePanels(ribbonType, toolId);
                if (free.Count > 0)
                {
                    panel = free.Pop();
                }
                else
                {
                    Type panelType;
                    if (_panelTypesByToolID == null)
                    {
                        _panelTypesByToolID = ClassFactory.Instance.GetObject(DYNAMIC_TOOL_TYPES_BY_TOOL_ID) as IDictionary<string, Type>;
                    }

                    if (_panelTypesByToolID != null && _panelTypesByToolID.TryGetValue(toolId, out panelType))
                    {
                        panel = ClassFactory.Instance.GetObject(panelType) as DynamicToolVM;
                    }
                }

                if (panel != null)
                {
                    _lentPanels[panel] = toolId;
                }

                return panel;
            }
        }

        /// <summary>
        /// Puts a lent panel back into the ribbon type's pool. A panel that was not lent is ignored.
        /// </summary>
        public void ReturnPanel(DynamicToolVM panel, Type ribbonType)
        {
            if (panel == null)
            {
                return;
            }

            lock (syncRoot)
            {
                string toolId;
                if (_lentPanels.TryGetValue(panel, out toolId))
                {
                    _lentPanels.Remove(panel);
                    GetFreePanels(ribbonType, toolId).Push(panel);
                }
            }
        }

        private Stack<DynamicToolVM> GetFreePanels(Type ribbonType, string toolId)
        {
            Dictionary<string, Stack<DynamicToolVM>> pool;
            if (!_freePanels.TryGetValue(ribbonType, out pool))
            {
                pool = new Dictionary<string, Stack<DynamicToolVM>>();
                _freePanels.Add(ribbonType, pool);
            }

            Stack<DynamicToolVM> free;
            if (!pool.TryGetValue(toolId, out free))
            {
                free = new Stack<DynamicToolVM>();
                pool.Add(toolId, free);
            }

            return free;
        }
    }
}
