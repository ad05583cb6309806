/*
 * Replaces the current settings model with a new SettingsModel; unlike the deserialize action, it
 * neither calls OnFirstSetting nor fills values from the default model.
 */
using SyreLio.Activity.Model;
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Extensions;
using SyreLio.Core.Model;
using SyreLio.Main.Model;
using SyreLio.Tools.Model;
using SyreLio.Perspectives.Model;
using SyreLio.Settings.Model;
using SyreLio.Core.Base;
using SyreLio.View.Main.Actions.Properties;
using System.Xml.Serialization;

namespace SyreLio.View.Main.Actions
{
    public class ResetSettingsModelAction : IActionBase
    {
        public void Execute()
        {
            EASApplicationContext.Instance.CurrentSettingsModel = new SettingsModel();
        }
    }
}
