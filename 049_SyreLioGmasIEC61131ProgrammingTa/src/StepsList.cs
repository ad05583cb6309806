/*
 * Named list type holding ongoing steps; adds nothing to List.
 */
using System.Collections.Generic;

namespace SyreLio.GmasIEC61131Programming.Tasks
{
	public class StepsList : List<IOngoingStep>
	{
	}
}
