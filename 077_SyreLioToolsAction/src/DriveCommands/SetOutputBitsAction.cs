/*
 * A BaseAction whose inner step throws a general Exception, so a connected target gets past the
 * offline check and then the call throws.
 */
using System;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Strings;
using SyreLio.Tools.Action.Properties;
using SyreLio.Tools.Model.Drive;

namespace SyreLio.Tools.Action.DriveCommands
{
    public class SetOutputBitsAction : BaseAction
    {
        protected override void ExecuteInner()
        {
            throw new Exception("unImplement method");
        }
    }
}
