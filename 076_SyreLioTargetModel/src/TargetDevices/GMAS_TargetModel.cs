/*
 * Keeps an old type name as an empty MaestroTargetModel subclass that forwards both constructors;
 * marking it Obsolete with true makes any compiled use an error.
 */
using System;
using System.Xml.Serialization;
using SyreLio.Core;
using SyreLio.Communication.Drive;
using SyreLio.Communication.GMAS;

namespace SyreLio.Target.Model.TargetDevices
{
    [Serializable]
    [Obsolete("Use SyreLio.Target.Model.TargetDevices.MaestroTargetModel instead", true)]
    public class GMAS_TargetModel : MaestroTargetModel
    { 
        public GMAS_TargetModel() : base() { }

        public GMAS_TargetModel(string name) : base(name) { }
    }
}
