/*
 * Bit flags for targets of implicit use; WithMembers is Itself | Members, value 3.
 */
using System;
namespace SyreLio.Settings.Model.Annotations
{
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = Itself,
        Itself = 1,
        Members = 2,
        WithMembers = Itself | Members
    }
}
