/*
 * Loads the activities XML file from the configured path under the local application data folder
 * into an XmlDocument, if that file exists. XmlResolver is set to null so external resources
 * referenced by the file, such as a DTD, are not fetched. A load failure is logged rather than
 * thrown.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using SyreLio.Activity.Model;
using SyreLio.Controller.Action;
using SyreLio.Main.Model;
using SyreLio.Tools.Model;
using SyreLio.Perspectives.Model;
using SyreLio.Settings.Model;
using Common.Logging;
using SyreLio.View.Main.Actions.Properties;

namespace SyreLio.View.Main.Actions
{
    public class LoadCurrentActivitiesSituationAction : IActionBase
    {
        #region Methods

        public void Execute()
        {
            var pathFile =
                String.Format("{0}\\{1}", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                Settings.Default.ActivitiesPathInLocalApplicationDataFolder);

            if (System.IO.File.Exists(pathFile))
            {
                var xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                try
                {
                    xmlDocument.Load(pathFile);
                }
                catch (Exception ex)
                {
                     var log = LogManager.GetLogger(typeof(LoadCurrentActivitiesSituationAction));
                     log.Error("Can't load the activities XML", ex);
                }
            }
        }
        #endregion //↑========== methods region end ==========↓         
    }
}
