/*
 * Builds the lookup tables that combo boxes use to pair each choice with an image path: logic
 * levels, input functional behaviors and output functional behaviors. Everything is filled once in
 * the constructor. Each output entry is keyed by a ComboObject that wraps an enum value together
 * with the project resource manager. The dictionaries are public and settable, so callers can
 * replace them after construction.
 */
using System.Collections.Generic;
using SyreLio.Core.Base.Utils;
using Res = SyreLio.Tuner.Model.Properties.Resources;
namespace SyreLio.Tuner.Model
{
    /// <summary>
    /// IOComboItemsModel - for the comobobox's need between the 'key' and 'value' 
    /// in XAML we bind the Keys to Items and the Values to ItemTemplate
    /// </summary>
    public class IOComboItemsModel
    {
        /// <summary>
        /// IOComboItemsModel constructor
        /// </summary>
        public IOComboItemsModel()
        {
            // Dictionary.Add throws on a repeated key, so each enum value below may be added only
            // once per dictionary.
            InputLevelItems = new Dictionary<IOEnums.LogicLevel, string>();
            InputFBItems = new Dictionary<IOEnums.InputFunctionalBehavior, string>();
            OutputFBItems = new Dictionary<ComboObject, string>();
            InputLevelItems.Add(IOEnums.LogicLevel.LowLevel, "/SyreLio.View.Tools;component/Resources/Low.png");
            InputLevelItems.Add(IOEnums.LogicLevel.HighLevel, "/SyreLio.View.Tools;component/Resources/High.png");
          
            InputFBItems.Add(IOEnums.InputFunctionalBehavior.Inhibit, "/SyreLio.View.Tools;component/Resources/Inhibit.png");
            InputFBItems.Add(IOEnums.InputFunctionalBehavior.HardStop, "/SyreLio.View.Tools;component/Resources/StopHard.png");
            InputFBItems.Add(IOEnums.InputFunctionalBehavior.Ignore, "/SyreLio.View.Tools;component/Resources/Ignore.png");
            InputFBItems.Add(IOEnums.InputFunctionalBehavior.GeneralPurpose, "/SyreLio.View.Tools;component/Resources/GP.png");
            InputFBItems.Add(IOEnums.InputFunctionalBehavior.ForwardDirection, "/SyreLio.View.Tools;component/Resources/Forw.png");
            InputFBItems.Add(IOEnums.InputFunctionalBehavior.ReverseDirection, "/SyreLio.View.Tools;component/Resources/Back.png");
            InputFBItems.Add(IOEnums.InputFunctionalBehavior.Begin, "/SyreLio.View.Tools;component/Resources/Begin.png");
            InputFBItems.Add(IOEnums.InputFunctionalBehavior.SoftStop, "/SyreLio.View.Tools;component/Resources/StopSoft.png");
            InputFBItems.Add(IOEnums.InputFunctionalBehavior.HardAndSoftStop, "/SyreLio.View.Tools;component/Resources/StopHardSoft.png");
            InputFBItems.Add(IOEnums.InputFunctionalBehavior.Abort, "/SyreLio.View.Tools;component/Resources/Abort.png");
            InputFBItems.Add(IOEnums.InputFunctionalBehavior.HomeSwitch, "/SyreLio.View.Tools;component/Resources/Home.png");
            InputFBItems.Add(IOEnums.InputFunctionalBehavior.AuxiliaryHomeSwitch, "/SyreLio.View.Tools;component/Resources/AOK.png");
            // EngageExtRef and DisengageExtRef are offered as choices but have no image, so their
            // value is null and a template binding to it gets no path.
            InputFBItems.Add(IOEnums.InputFunctionalBehavior.EngageExtRef, null);
            InputFBItems.Add(IOEnums.InputFunctionalBehavior.DisengageExtRef, null);

            // One resource manager is shared by every ComboObject built below.
            var resourceManager = Res.ResourceManager;

            // These four output behaviors are added explicitly with their own images, ahead of the
            // generated entries.
            OutputFBItems.Add(new ComboObject(OutputFunctionalBehavior.GeneralPurpose, resourceManager), "/SyreLio.View.Tools;component/Resources/GP.png");
            OutputFBItems.Add(new ComboObject(OutputFunctionalBehavior.AOK, resourceManager), "/SyreLio.View.Tools;component/Resources/AOK.png");
            OutputFBItems.Add(new ComboObject(OutputFunctionalBehavior.Brake, resourceManager), "/SyreLio.View.Tools;component/Resources/StopHard.png");
            OutputFBItems.Add(new ComboObject(OutputFunctionalBehavior.MotorStatus, resourceManager), "/SyreLio.View.Tools;component/Resources/MotorStatus.png");

            // Enum.GetValues returns the values sorted by their underlying numeric value, not in
            // declaration order.
            var xoutputFunctionalBehaviorsValues = System.Enum.GetValues(typeof(OutputFunctionalBehavior));
            // Starting at index 4 skips the first four values in that sorted order; for example,
            // with ten values this loop adds indices 4 through 9, six entries.
            for (int i = 4; i < xoutputFunctionalBehaviorsValues.Length; i++)
            {
                // The generated entries carry no image, so their value is null; GetValue returns a
                // boxed enum value, which is handed to ComboObject as is.
                OutputFBItems.Add(new ComboObject(xoutputFunctionalBehaviorsValues.GetValue(i), resourceManager), null);
            }
        }

        /// <summary>
        /// InputLevelItems collection 
        /// </summary>
        public Dictionary<IOEnums.LogicLevel, string> InputLevelItems { get; set; }
        /// <summary>
        /// the input functional behaviors that can be configured on the server
        /// </summary>
        public Dictionary<IOEnums.InputFunctionalBehavior, string> InputFBItems { get; set; }
        /// <summary>
        /// the output functional behaviors that can be configured on the server
        /// </summary>
        public Dictionary<ComboObject, string> OutputFBItems { get; set; }
    }
}
