/*
 * Creates tool models by id through a Spring application context kept in a static singleton.
 * Initialize must run first; until then Instance returns null. Calling Initialize again replaces
 * the instance and its context. GetToolModel logs and swallows creation exceptions, and returns
 * null when creation fails or the object is not an IToolModel.
 */
using System;


using SyreLio.Core.Base.Elements;
using Common.Logging;


namespace SyreLio.Tools.Model
{
    public class ToolModelFactory
    {
        #region Data Members
        private static readonly ILog log = LogManager.GetLogger(typeof(ToolModelFactory));
        private static ToolModelFactory _instance = null;
        private Spring.Context.IApplicationContext _applicationContext;
        /// <summary>
        /// Static, so one sequence of numbers is shared by every id and every factory instance.
        /// </summary>
        private static int Counter = 0;
        #endregion

        #region Methods
        public static void Initialize(Spring.Context.IApplicationContext applicationContext)
        {
            _instance = new ToolModelFactory(applicationContext);
        }

        private ToolModelFactory(Spring.Context.IApplicationContext applicationContext)
        {
            _applicationContext = applicationContext;
        }

        public static ToolModelFactory Instance
        {
            get { return _instance; }
        }

        public IToolModel GetToolModel(string modelId)
        {
            log.Info(string.Format("Creating tool model {0}", modelId));
            IToolModel toolModel = null;

            try
            {
                toolModel = _applicationContext.GetObject(modelId) as IToolModel;
            }
            catch (Exception exception)
            {
                log.Error(string.Format("Exception when trying to create object {0}", modelId), exception);
            }
            if (toolModel != null)
            {
                // The first model created from id "Scope" is named "Scope#0" and the next
                // "Scope#1". Failed creations do not advance the counter.
                toolModel.Name = string.Format("{0}#{1}", modelId, Counter);
                Counter++;
            }

            return toolModel;
        }

        public static string ConvertToolNameToToolID(string toolName) 
        {
            if (string.IsNullOrEmpty(toolName))
            {
                return null;
            }

            // Reverses the naming: "Scope#3" gives "Scope", and a name without '#' comes back
            // whole.
            return toolName.Split(new[] { '#' })[0];
        }

        #endregion
    }


}
