/*
 * Named list type holding a step's outgoing transitions; adds nothing.
 */
using System.Collections.Generic;

namespace SyreLio.GmasIEC61131Programming.Tasks
{
	public class TransitionsList : List<IOngoingTransition>
	{
	}
}
