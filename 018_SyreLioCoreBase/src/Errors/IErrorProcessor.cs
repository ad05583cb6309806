/*
 * Contract with three ways to handle an AbstractError; Translate takes it by ref so it can swap
 * the instance.
 */
namespace SyreLio.Core.Base.Errors
{
    public interface IErrorProcessor
    {
        void Throw(AbstractError value);
        void Dispatch(AbstractError value);
        void Translate(ref AbstractError value);
    }
}
