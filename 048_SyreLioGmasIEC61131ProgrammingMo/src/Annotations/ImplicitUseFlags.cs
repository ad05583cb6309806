/*
 * Marks which kinds of implicit use apply and whether they cover a type, its members or both, as
 * combinable bit flags.
 */
using System;

namespace SyreLio.GmasIEC61131Programming.Model.Annotations
{
	[Flags]
	public enum ImplicitUseKindFlags
	{
		/// <summary>
		/// Evaluates to 7 (1 | 2 | 4), so the default covers access, assignment and fixed-signature
		/// construction, but not InstantiatedNoFixedConstructorSignature (8).
		/// </summary>
		Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
		Access = 1,
		Assign = 2,
		InstantiatedWithFixedConstructorSignature = 4,
		InstantiatedNoFixedConstructorSignature = 8,
	}

	[Flags]
	public enum ImplicitUseTargetFlags
	{
		/// <summary>
		/// Equals 1, the same as Itself; WithMembers is 3 (1 | 2).
		/// </summary>
		Default = Itself,
		Itself = 1,
		Members = 2,
		WithMembers = Itself | Members
	}
}
