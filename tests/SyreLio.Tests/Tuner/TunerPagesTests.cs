using System.Collections.Generic;
using System.Linq;
using DriveStandIn;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Utils;
using SyreLio.Tests.Tools;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.View.Controls;
using SyreLio.Tuner.ViewModel;
using Xunit;

namespace SyreLio.Tests.Tuner
{
    /// <summary>
    /// The tuner opened on a drive of the stand-in: its tool view hands the tool to its view model
    /// (TunerToolView.ToolModel calls TunerToolVM.InitPages, which builds the page tree, then gives
    /// the view model the tool and its tree).
    /// </summary>
    public class TunerPagesTests
    {
        [Fact]
        public void OpeningTheTunerBuildsItsPagesAndAValueOutOfRangeIsAPageError()
        {
            Definitions.Load();
            using (var listener = new DriveListener(0, "1"))
            {
                var drive = StandInDrive.Connect("Tuned", listener);
                drive.CheckCommunicationVersion();
                try
                {
                    var tool = StandInDrive.Tuner(drive);
                    var viewModel = (TunerToolVM)ClassFactory.Instance.GetObject("ExpertTunningToolViewModel");

                    viewModel.InitPages(tool);
                    viewModel.ToolModel = tool;
                    viewModel.InitializeTree();

                    foreach (var name in new[] { "CurrentIdentification", "CurrentDesign", "CommutationPage", "SensorCalibration" })
                    {
                        Assert.Same(tool, ((ParametersPageModel)tool.PageDictionary[name]).ToolModel);
                    }

                    // The identification's current level is checked against the page's range; a
                    // check whose message text is empty is still the property's error.
                    var identification = (CurrentIdentificationPageModel)((CurrentIdentificationPageVM)tool.PageDictionary["CurrentIdentification"]).Model;
                    identification.MaxCurrentLevel = 1000;
                    Assert.False(identification.IsValid);
                    Assert.NotNull(identification["MaxCurrentLevel"]);
                }
                finally { drive.Disconnect(); }
            }
        }

        [Fact]
        public void ATamagawaEncoderOfSeventeenBitsKeepsItsEncoderStatusOutput()
        {
            var outputs = new IOComboItemsModel().OutputFBItems;
            var shown = (Dictionary<ComboObject, string>)new OutputFBItemsConverter().Convert(new object[] { null, outputs, 17 }, null, null, null);

            Assert.Contains(shown.Keys, x => (OutputFunctionalBehavior)x.EnumValue == OutputFunctionalBehavior.TamagawaABSEncoderStatus);
        }
    }
}
