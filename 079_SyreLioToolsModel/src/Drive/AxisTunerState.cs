/*
 * Lists the states an axis tuner can report. Values are numbered from zero in declaration order,
 * so Disabled is 0 and NotEnabledByFieldbus is 5.
 */
using SyreLio.Core.Base.Collections;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Model;
using SyreLio.Core.UI;
using SyreLio.ErrorProcessing;
using SyreLio.Settings.Model;
using SyreLio.Target.Model;
using DraleLix.Common.EASComponents;
using Spring.Context;
using System.Windows;
using System.Windows.Controls;

namespace SyreLio.Tools.Model.Drive
{
    public enum AxisTunerState
    {
        Disabled,
        Enable,
        Disconnected,
        EnableAndNotSameUM,
        EnablingMotor,
        NotEnabledByFieldbus,
    }
}
