using System;

namespace SyreLio.Core.UI.Selection
{
    /// <summary>
    /// Provides a selection model
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface ISelectionProvider<T> where T : ISelectable
    {
        /// <summary>
        /// Gets the selection model.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        ISelectionModel GetSelectionModel(Type type);


        /// <summary>
        /// Is raised when the selection model change.
        /// </summary>
        event EventHandler SelectionModelChanged;

        /// <summary>
        /// Register a selection changed eventhandler
        /// </summary>
        /// <param name="selectionChangeHandler"></param>
        void RegisterHandler(EventHandler<SelectionChangedEventArgs> selectionChangeHandler);
        
        /// <summary>
        /// Register a selection changed eventhandler and a selection changing eventhandler
        /// </summary>
        /// <param name="selectionChangeHandler"></param>
        /// <param name="selectionChangingHandler"></param>
        void RegisterHandler(EventHandler<SelectionChangedEventArgs> selectionChangeHandler,
                              EventHandler<SelectionChangingEventArgs> selectionChangingHandler);
        
        /// <summary>
        /// Unregister a selection changed eventhandler and a selection changing eventhandler
        /// </summary>
        /// <param name="selectionChangeHandler"></param>
        /// <param name="selectionChangingHandler"></param>
        void UnregisterHandlers(EventHandler<SelectionChangedEventArgs> selectionChangeHandler,
                                 EventHandler<SelectionChangingEventArgs> selectionChangingHandler);
    }
}
