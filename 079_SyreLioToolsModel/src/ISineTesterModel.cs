/*
 * Exposes a sine test's settings as read/write properties. These are high and low amplitude and
 * frequency pairs, a signal offset and a slope offset. Flags cover step mode, a held run,
 * configuring the sine on motor-on or on start, and whether a test is running. The rest are the
 * test type and two SineCommands values, one of them the sweep stage.
 */
using SyreLio.Communication.GMAS;
using SyreLio.Core.Base.Collections;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Model;
using SyreLio.Core.UI;
using SyreLio.Core.UI.Tree;
using SyreLio.ErrorProcessing;
using SyreLio.Settings.Model;
using SyreLio.Tools.Model.Drive;
using SyreLio.Tools.Model.SineTester;
using DraleLix.Common.EASComponents;
using DraleLix.Drive.EASComponents;
using Microsoft.Practices.Prism.Commands;
using Spring.Context;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace SyreLio.Tools.Model
{
    public interface ISineTesterModel
    {
        float AmplitudeHigh { get; set; }
        float FrequencyHigh { get; set; }
        float AmplitudeLow { get; set; }
        float FrequencyLow { get; set; }
        float OffsetSignal { get; set; }
        float SlopeOffset { get; set; }

        bool IsStep { get; set; }
        bool SineStepRunHeld { get; set; }
        bool IsConfigSineOnMotorOn { get; set; }
        bool IsConfigSineOnStart { get; set; }
        bool SineTestRunning { get; set; }

        SineTestType TestType { get; set; }
        /// <summary>
        /// SineCommand and SineSweepStage share the SineCommands type, so either can hold any of
        /// its members.
        /// </summary>
        SineCommands SineCommand { get; set; }
        SineCommands SineSweepStage { get; set; }

    }
}
