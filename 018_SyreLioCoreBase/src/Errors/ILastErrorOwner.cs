namespace SyreLio.Core.Base.Errors
{
    //This class is implemented in the application to keep the LastError
    public interface ILastErrorOwner
    {
        /// <summary>
        /// Most recent error text, as a string that callers can set.
        /// </summary>
        string LastError { get; set; }
    }
}
