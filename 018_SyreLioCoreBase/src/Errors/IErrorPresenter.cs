namespace SyreLio.Core.Base.Errors
{
    //This class is implemented in the application and represent the object that knows how to show the message to the user
    //Use it with the inject
    public interface IErrorPresenter
    {
        /// <summary>
        /// Called when an error should be shown to the user.
        /// </summary>
        void ShowMessage(AbstractError value);
    }
}
