/*
 * Creates and recycles tool views, keyed by tool model ID. Initialize must run first: it builds
 * the single instance, which reads the ToolModelViewMap object from the Spring context, and until
 * then Instance returns null. BorrowToolView hands back a pooled view if one exists; otherwise it
 * resolves the model ID through the map and asks the context for the named object. ReturnToolView
 * puts a view back into the pool under its model's ID.
 */
using System;
using System.Collections.Generic;
using Common.Logging;
using Spring.Context;
using Spring.Objects.Factory;

namespace SyreLio.View.Tools
{
    public class ToolViewFactory
    {
        #region Private Members
        
        private IApplicationContext _applicationContext;

        private ToolModelViewMap _toolModelToViewMap;

        /// <summary>
        /// Idle views per tool model ID, kept in stacks, so the most recently returned view is
        /// borrowed first.
        /// </summary>
        private Dictionary<string, Stack<IToolView>> _pool;
        
        #endregion          

        #region Constructors

        public static void Initialize(IApplicationContext applicationContext)
        {
            // Calling this again replaces the instance and starts with an empty pool.
            _instance = new ToolViewFactory(applicationContext);
        }

        private ToolViewFactory(IApplicationContext applicationContext)
        {
            _applicationContext = applicationContext;
            _toolModelToViewMap = _applicationContext.GetObject("ToolModelViewMap") as ToolModelViewMap;
            _pool = new Dictionary<string, Stack<IToolView>>();
        }

        #endregion

        #region Public Methods

        public static ToolViewFactory Instance 
        {
            get
            {
                return _instance;
            }
        }

        public IToolView BorrowToolView(String toolModelId)
        {
            if (_pool.ContainsKey(toolModelId) && _pool[toolModelId].Count > 0)
            {
                return _pool[toolModelId].Pop();
            }

            string toolViewId = null;

            if (_toolModelToViewMap.Map.TryGetValue(toolModelId, out toolViewId))
            {
                log.Info(String.Format("Creating tool view {0} for tool model {1}", toolViewId, toolModelId));
                IToolView toolView = null;

                try
                {
                    // A creation error is logged and swallowed, so the caller gets null, just as
                    // when the ID has no map entry or the object is not an IToolView.
                    toolView = _applicationContext.GetObject(toolViewId) as IToolView;
                }
                catch (Exception ex)
                {
                    log.Error(String.Format("Exception when trying to create object {0}", toolViewId), ex);
                }

                return toolView;
            }
            else
            {
                log.Error(String.Format("Could not find matching tool view for tool model {0}", toolModelId));
                return null;
            }
        }

        public void ReturnToolView(IToolView toolView)
        {
            // Views without a model are not pooled, since the pool key comes from the model's ID.
            if (toolView != null && toolView.ToolModel != null)
            {
                string toolModelId = toolView.ToolModel.ID;
                if (!_pool.ContainsKey(toolModelId))
                {
                    _pool[toolModelId] = new Stack<IToolView>();
                }
                
                _pool[toolModelId].Push(toolView);
            }
        }

        #endregion

        #region Private Members

        private static readonly ILog log = LogManager.GetLogger(typeof(ToolViewFactory));

        private static ToolViewFactory _instance = null;

        #endregion
    }
}
