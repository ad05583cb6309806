/*
 * Maps a parameters page's integer ID to the ApplicationToolsPageID enum and gives each known
 * application tools page its own help key for the help service.
 */
using SyreLio.Core.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Tuner.Model;
using System;

namespace SyreLio.ApplicationTools.Model
{
    public class ApplicationToolsPageModel : ParametersPageModel, IHelpService
    {
        #region Properties

        /// <summary>
        /// Typed view over the inherited integer ID. The setter writes ID only when the cast value
        /// differs, so assigning the current page again leaves ID untouched.
        /// </summary>
        public ApplicationToolsPageID ApplicationToolsPageID
        {
            get { return (ApplicationToolsPageID)ID; }
            set
            {
                if (ID != (Int32)value)
                {
                    ID = (Int32)value;
                }
            }
        }

        #endregion //Properties

        #region IHelpService Members

        public virtual String HelpKey
        {
            get
            {
                // Each listed page gets its own key. The ECAM table page key has no
                // ApplicationTools_ prefix. Any other ID falls back to the same key that
                // ApplicationToolsToolModel.HelpKey returns when the tool is not floating. The
                // property is virtual, so derived page models can replace this mapping.
                switch (ApplicationToolsPageID)
                {
                    case ApplicationToolsPageID.Emulation:
                        return "ApplicationTools_Emulation";
                    case ApplicationToolsPageID.ExternalRefGeneralSettings:
                        return "ApplicationTools_GeneralSettings";
                    case ApplicationToolsPageID.ExternalRefDirecteRefCommand:
                        return "ApplicationTools_DirectReferenceCommand";
                    case ApplicationToolsPageID.ExternalRefMasterSensorSettings:
                        return "ApplicationTools_MasterSensorSetting";
                    case ApplicationToolsPageID.ExternalRefEcamTableConfiguration:
                        return "ECAMTableConfiguration";
                    case ApplicationToolsPageID.InputsAndOutputs:
                        return "ApplicationTools_InputsAndOutputs";
                    case ApplicationToolsPageID.CoggingCompensation:
                        return "ApplicationTools_CoggingCompensation";
                    case ApplicationToolsPageID.OutputCompare:
                        return "ApplicationTools_OutputCompare";
                    case ApplicationToolsPageID.Summary:
                        return "ApplicationTools_Summary";
                    default:
                         return "ApplicaionToolsToolModel";
                }
                    
            }
        }
        
        #endregion
    }
}
