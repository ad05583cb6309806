using System;
using System.IO;
using System.Xml.Serialization;
using SyreLio.Core.Model;
using SyreLio.Settings.Model;
using SyreLio.Tests.Tools;
using Xunit;

namespace SyreLio.Tests.Settings
{
    public class SettingsSaveLoadTests
    {
        [Fact]
        public void SavedSettingsAreLoadedBack()
        {
            string folder = Path.Combine(Path.GetTempPath(), "settings-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string previous = Environment.CurrentDirectory;
            try
            {
                Environment.CurrentDirectory = folder;
                var saved = new SettingsModel();
                saved.ActivityType = "Tuning";
                saved.GeneralSettings.IgnoreGMASWarnings = !saved.GeneralSettings.IgnoreGMASWarnings;
                saved.FileLocationsSettings.DSPCompiler = @"C:\dsp\\";
                using (var writer = File.CreateText("SettingsModelProperties.xml"))
                    new XmlSerializer(typeof(SettingsModel)).Serialize(writer, saved);

                EASApplicationContext.Instance.DeSerilizeSettingsModel();

                Assert.NotSame(saved, EASApplicationContext.Instance.CurrentSettingsModel);
                Assert.Equal("Tuning", EASApplicationContext.Instance.CurrentSettingsModel.ActivityType);
                Assert.Equal(saved.GeneralSettings.IgnoreGMASWarnings, EASApplicationContext.Instance.CurrentSettingsModel.GeneralSettings.IgnoreGMASWarnings);
                Assert.Equal(@"C:\dsp\", EASApplicationContext.Instance.CurrentSettingsModel.FileLocationsSettings.DSPCompiler);
            }
            finally
            {
                Environment.CurrentDirectory = previous;
                Directory.Delete(folder, true);
            }
        }
    }
}
