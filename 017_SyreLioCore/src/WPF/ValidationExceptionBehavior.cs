/*
 * Keeps a running count of the binding validation errors that carry an exception on the attached
 * element and its descendants, and passes the count to a ValidationViewModelBase data context.
 * Validation.ErrorEvent bubbles, so errors from child bindings that set NotifyOnValidationError
 * also reach the handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace SyreLio.Core.WPF
{
    public class ValidationExceptionBehavior : Behavior<FrameworkElement>
    {
        protected int validationExceptionCount;

        protected override void OnAttached()
        {
            AssociatedObject.AddHandler(Validation.ErrorEvent, new System.EventHandler<ValidationErrorEventArgs>(this.OnValidationError));
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (AssociatedObject != null)
                AssociatedObject.RemoveHandler(Validation.ErrorEvent,
                            new System.EventHandler<ValidationErrorEventArgs>(this.OnValidationError));
        }

        protected virtual void OnValidationError(object sender, ValidationErrorEventArgs e)
        {
            // Errors without an exception, such as those from validation rules, are not counted.
            if (e.Error.Exception == null)
                return;

            if (e.Action == ValidationErrorEventAction.Added)
            {
                validationExceptionCount++;
            }
            else
            {
                validationExceptionCount--;
            }

            // The count is passed on each change, so the view model sees it return to 0 once every
            // counted error has been removed.
            if (AssociatedObject.DataContext is ValidationViewModelBase)
            {
                ValidationViewModelBase viewModel = (ValidationViewModelBase)AssociatedObject.DataContext;
                viewModel.ValidationExceptionsChanged(validationExceptionCount);
            }
        }
    }
}
