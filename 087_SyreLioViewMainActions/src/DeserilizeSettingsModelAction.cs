/*
 * Builds the current settings model at startup. It starts from a fresh SettingsModel. When the
 * settings file exists under the local application data folder and GetSettingsModelFromDefault is
 * off, it replaces that model with the one deserialized from the file; otherwise it runs the
 * first-run setup. It then fills any toolset entry or activity type left blank from the default
 * settings model. Finally it points each registered activity's CurrentToolset at the toolset whose
 * name matches the saved entry, falling back to that activity's first toolset. Load failures are
 * logged, not thrown, so startup goes on with whatever model is current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using Common.Logging;
using SyreLio.Activity.Model;
using SyreLio.Activity.Model.Toolset;
using SyreLio.Controller.Action;
using SyreLio.Settings.Model;
using SyreLio.Main.Model;
using SyreLio.Perspectives.Model;
using SyreLio.Tools.Model;
using SyreLio.Core.Model;
using SyreLio.View.Main.Actions.Properties;


namespace SyreLio.View.Main.Actions
{
    public class DeserilizeSettingsModelAction : IActionBase
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(DeserilizeSettingsModelAction));

        #region Methods

        public void Execute()
        {

            // A fresh model is assigned first, so every later path, including a failed load, has a
            // CurrentSettingsModel to read and fill.
            EASApplicationContext.Instance.CurrentSettingsModel = new SettingsModel();

            var settingsPath =
               String.Format("{0}\\{1}", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                               Settings.Default.SettingsFilePathInLocalApplicationDataFolder);

            // GetSettingsModelFromDefault forces the first-run branch even when a saved file
            // exists, and in that case the file is left on disk untouched.
            if (System.IO.File.Exists(settingsPath) && !Settings.Default.GetSettingsModelFromDefault)
            {
                log.Info(String.Format("Loading EAS setting from path {0}", settingsPath));

                try
                {
                    XmlSerializer xmlserializer = new XmlSerializer(typeof(SettingsModel));
                    // Opened as a file, not as a URI, so the path is read exactly as the save action wrote it.
                    using (XmlReader reader = XmlReader.Create(File.OpenRead(settingsPath), new XmlReaderSettings { CloseInput = true }))
                    {
                        SettingsModel loadedSettingsModel=null;
                        try
                        {
                            loadedSettingsModel = xmlserializer.Deserialize(reader) as SettingsModel;
                            log.Debug(String.Format("After xmlserializer.Deserialize(reader)"));
                        }
                        catch (Exception ex)
                        {
                            // A file that fails to deserialize is deleted before the exception is
                            // rethrown, so the next start takes the first-run branch instead of
                            // failing on the same file again.
                            System.IO.File.Delete(settingsPath);
                            throw ex;
                        }
                        
                        // A null result is treated like a parse failure: the file is deleted and
                        // an exception is raised for the outer catch.
                        if (loadedSettingsModel != null)
                        {
                            EASApplicationContext.Instance.CurrentSettingsModel = loadedSettingsModel;
                            reader.Close();
                        }
                        else
                        {
                            System.IO.File.Delete(settingsPath);
                            throw new Exception("Can't deserialize the data from the SettingsModel file");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Both failure paths end here and are only logged. The method then carries on
                    // with the fresh SettingsModel from the start, on which OnFirstSetting was
                    // never called, and the default-filling steps below still run on it.
                    log.Fatal("Can't deserealize Settings properties from the serealized file", ex);
                }
            }
            else
            {
                // This is the first time we open EAS app

                EASApplicationContext.Instance.CurrentSettingsModel.OnFirstSetting();

                //Small screen special case
                if (SettingsModel.IsSmallScreen())
                {
                   ChangePerspectiveForSmallScreen();
                }
               
            }

            //delivery the settings for the Runtime 
            foreach (KeyValuePair<string, string> toolset in EASApplicationContext.Instance.DefaultSettingsModel.CurrentToolsets)
            {
                // Each toolset key from the default model that is missing or blank in the current
                // model is copied over, and keys found only in the current model are kept.
                // Example: default {A: T1, B: T2} and current {A: ""} end as current {A: T1, B:
                // T2}.
                if (!EASApplicationContext.Instance.CurrentSettingsModel.CurrentToolsets.ContainsKey(toolset.Key)
                    || string.IsNullOrWhiteSpace(EASApplicationContext.Instance.CurrentSettingsModel.CurrentToolsets[toolset.Key]))
                {
                    EASApplicationContext.Instance.CurrentSettingsModel.CurrentToolsets[toolset.Key]
                        = EASApplicationContext.Instance.DefaultSettingsModel.CurrentToolsets[toolset.Key];
                }
            }

            // A blank ActivityType likewise takes the default model's value.
            if (string.IsNullOrWhiteSpace(EASApplicationContext.Instance.CurrentSettingsModel.ActivityType))
            {
                EASApplicationContext.Instance.CurrentSettingsModel.ActivityType = EASApplicationContext.Instance.DefaultSettingsModel.ActivityType;
            }

            foreach (var activityType in ActivityModelRepository.Instance.ActivitiesTypes)
            {
                var anActivity = ActivityModelRepository.Instance[activityType];
                // Activity types with no model in the repository are skipped.
                if (anActivity != null)
                {
                    string activityName = anActivity.GetType().Name;
                    // The toolset entry is looked up by the activity's runtime class name, the
                    // same string keys filled above; a blank entry is read again from the default
                    // model.
                    string toolsetType = EASApplicationContext.Instance.CurrentSettingsModel.CurrentToolsets[activityName];
                    if (string.IsNullOrWhiteSpace(toolsetType))
                    {
                        toolsetType = EASApplicationContext.Instance.DefaultSettingsModel.CurrentToolsets[activityName];
                    }
                    // find the toolset. if none was found, use default toolset
                    bool isFound = false;
                    foreach (var toolset in anActivity.GetToolsets())
                    {
                        // Names are compared ignoring case with the invariant culture, so a saved
                        // "motion" selects a toolset named "Motion".
                        if (toolset != null && string.Equals(toolset.Name, toolsetType, StringComparison.InvariantCultureIgnoreCase))
                        {
                            anActivity.CurrentToolset = toolset;
                            isFound = true;
                            break;
                        }
                    }

                    // With no name match, the first toolset returned by GetToolsets() is used,
                    // which expects every activity to expose at least one toolset.
                    if (!isFound)
                    {
                        log.Error(String.Format("Current toolset for activity {0} in settings models is invalid: {1}", activityName, toolsetType));
                        anActivity.CurrentToolset = anActivity.GetToolsets()[0];
                    }
                }
            }
        }
        /// <summary>
        /// Runs only on first run on a small screen. Within the DriveSetupAndMotionActivityModel
        /// activity, every toolset named exactly "Motion" gets the current settings model's
        /// "Motion" perspective, if that perspective exists. The name test here is case-sensitive,
        /// unlike the match in Execute.
        /// </summary>
        private static void ChangePerspectiveForSmallScreen()
        {
            if (ActivityModelRepository.Instance != null)
            {
                IActivityModel DeriveMotionActivityModel = ActivityModelRepository.Instance[typeof(DriveSetupAndMotionActivityModel)];
                if (DeriveMotionActivityModel != null && DeriveMotionActivityModel.ToolsetModels != null)
                {
                    foreach (IToolsetModel motionTool in DeriveMotionActivityModel.ToolsetModels)
                    {
                        if (motionTool.Name == "Motion")
                        {
                            IPerspective motionPerspective = EASApplicationContext.Instance.CurrentSettingsModel.GetPerspective("Motion");
                            if (motionPerspective != null)
                            {
                                motionTool.CurrentPerspective = motionPerspective;
                            }
                        }
                    }
                }
            }
        }

        #endregion //↑========== methods region end ==========↓         
    }
}
