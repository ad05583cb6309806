namespace SyreLio.Tuner.View
{
  using System.Windows;
  using System.Windows.Automation;
  using System.Windows.Controls;
  using System.Windows.Interactivity;

  /// <summary>
  /// Control Validation Exception Behavior
  /// </summary>
  public class ControlValidationExceptionBehavior : Behavior<VelocityPositionMarginsAndPerformancesControl>
  {
    /// <summary>
    /// The validation exception count.
    /// </summary>
    protected int validationExceptionCount = 0;

    /// <summary>
    /// Called right after being attached.
    /// </summary>
    protected override void OnAttached()
    {
      base.AssociatedObject.AddHandler(Validation.ErrorEvent, new System.EventHandler<ValidationErrorEventArgs>(this.OnValidationError));
    }

    /// <summary>
    /// Called when there is an validation error.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="T:System.Windows.Controls.ValidationErrorEventArgs" /> instance containing the event data.</param>
    protected virtual void OnValidationError(object sender, ValidationErrorEventArgs e)
    {
      // Only errors raised by exceptions are counted. Rule-based errors without an exception leave
      // the count unchanged.
      if (e.Error.Exception == null)
      {
        return;
      }

      if (e.Action == ValidationErrorEventAction.Added)
      {
        // Added and Removed events must pair for the count to return to zero.
        // Validation.ErrorEvent is raised only for bindings with NotifyOnValidationError set.
        this.validationExceptionCount++;
      }
      else
      {
        this.validationExceptionCount--;
      }

      // HasError stays true while any exception error remains.
      base.AssociatedObject.HasError = (this.validationExceptionCount > 0);
    }
  }
}
