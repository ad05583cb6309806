/*
 * Contract for writing trace messages or objects, with or without time; every write method has an
 * If twin that also takes a bool condition.
 */
namespace SyreLio.Core.Base.Errors
{
	public interface ITraceProcessor
	{
		void WriteMessage(string message);
		void WriteMessageIf(bool condition, string message);

		void WriteObject(object value);
		void WriteObjectIf(bool condition, object value);

		void WriteMessageWithTime(string message);
		void WriteMessageWithTimeIf(bool condition, string message);

		void WriteObjectWithTime(object value);
		void WriteObjectWithTimeIf(bool condition, object value);
	}
}
