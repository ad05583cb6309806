/*
 * Provides one static method whose empty body does nothing when called.
 */
namespace SyreLio.Resources
{
    public class RefMe
    {
        static public void CallRefMe() { }
    }
}
