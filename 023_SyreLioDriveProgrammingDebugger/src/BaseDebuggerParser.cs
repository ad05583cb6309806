namespace SyreLio.DriveProgramming.Debugger
{
    public abstract partial class BaseDebugger
    {
        /// <summary>
        /// Reads the debug information of the image that Image is being set to; false when the
        /// image or its debug file is missing or unreadable.
        /// </summary>
        protected abstract bool InitParser(string image);
    }
}
