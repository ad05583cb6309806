
/*
 * Declares the contracts for model output: a delegate that receives OutputEventArgs, an interface
 * for key/value entries that report whether they can be stored, output message categories, and a
 * publisher with one same-thread and two cross-thread firing methods.
 */
namespace SyreLio.GmasIEC61131Programming.Model.Events
{
	#region Handlers

	public delegate void OutputEventHandler(OutputEventArgs args);

	#endregion

	#region Gmas Event Args

	public interface IStorableLayout
	{
		string Key { get; }
		string Value { get; }
		bool IsStorable { get; }
	}

	#endregion

	#region Gmas Model

	#region Gmas Model Output

	/// <summary>
	/// Members take implicit values 0 to 5 in declaration order, so inserting one in the middle
	/// shifts the numbers of all later members.
	/// </summary>
	public enum OutputMessageType
	{
		BuidMessage,
		RuntimeMessage,
		CallStackMessage,
		BreakpointMessage,
		CrossRefMessage,
		VariableMessage,
	}

	#endregion

	#region Event Publishing

	public interface IProgrammingModelEventPublisher
	{
		void FireProgrammingModelEvent(object[] parameters);
		/// <summary>
		/// Both cross-thread overloads default syncCall to true, so a caller must pass false
		/// explicitly to request the other mode.
		/// </summary>
		void FireProgrammingModelEventCrossThread(object[] parameters, bool syncCall = true);
		/// <summary>
		/// Takes a ProgrammingModelEventType plus an optional context object instead of an untyped
		/// parameter array.
		/// </summary>
		void FireProgrammingModelEventCrossThread(ProgrammingModelEventType type, object context = null, bool syncCall = true);
	}

	#endregion

	#endregion
}
