/*
 * Unit modes with explicit numbers out of declaration order: CurrentLoop 1, VelocityLoop 2,
 * Stepper 3, Reserved 4, PositionLoop 5, StepperApp 6, None 7. Profiled_Position has no explicit
 * value, so it takes the next one after None, 8. Moving it elsewhere in the list would change its
 * number.
 */
using System.IO.Ports;
using System.Xml.Serialization;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.UI;
using SyreLio.Core.UI.WPF;
using System.Windows;
using System.Windows.Controls;
using SyreLio.Target.Model;
using SyreLio.Core.Base.Collections;
using SyreLio.Settings.Model.ToolSettings;
using DraleLix.Common.EASComponents;
using Spring.Context;
using Common.Logging;
using SyreLio.Core.UI.Tree;
using SyreLio.Communication.GMAS;
using SyreLio.ErrorProcessing;
using Wpf=System.Windows.Controls;
using Microsoft.Practices.Prism.Commands;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Linq.Expressions;
using System.Windows.Forms.VisualStyles;
using CheckBox = System.Windows.Controls.CheckBox;
using GroupBox = System.Windows.Controls.GroupBox;
using TextBox = System.Windows.Controls.TextBox;
using Application = System.Windows.Forms.Application;
using SyreLio.Settings.Model;
using System.Windows.Forms;

namespace SyreLio.Tools.Model
{
    public enum UnitMode
    {
        PositionLoop = 5,
        VelocityLoop = 2,
        CurrentLoop = 1,
        StepperApp = 6,
        Stepper = 3,
        Reserved = 4,
        None = 7,
        Profiled_Position
    }

}
