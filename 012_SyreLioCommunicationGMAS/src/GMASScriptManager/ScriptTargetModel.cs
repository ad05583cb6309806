/*
 * Describes a target a script can address, either single or a group, with its numeric ID, CAN
 * flag, axis count and reference, display units and PI variables.
 */
using SyreLio.Core.Base.Elements;
using System;
using System.Collections.Generic;

namespace SyreLio.Communication.GMAS.GMASScriptManager
{
    public class ScriptTargetModel : NamedElement
    {
        public Int32 ID { get; set; }
        public bool IsGroup { get; set; }
        public bool IsCAN { get; set; }
        public int NumAxes { get; set; }
        public int AxisRef { get; set; }

        public PositionDisplayUnits PositionDisplayUnits { get; set; }
        public VelocityDisplayUnits VelocityDisplayUnits { get; set; }
        /// <summary>
        /// Has no initializer, so it stays null until a caller assigns a list.
        /// </summary>
        public List<ScriptPIVariable> PIVariables { get; set; }
    }
}
