/*
 * Unit choices with power-of-two values from 1 to 16, one bit per unit. The enum has no Flags
 * attribute, so a combined value prints as a number, not as names.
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
using DraleLix.Common.EASComponents;
using DraleLix.Drive.EASComponents;
using Microsoft.Practices.Prism.Commands;
using Spring.Context;
using System.Windows;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace SyreLio.Tools.Model.Drive
{
    public enum Units
    {
        MeterPerSec = 1,
        CntPerSec = 2,
        RPM = 4,
        Cnt = 8,
        ElectDeg = 16,
    }
}
