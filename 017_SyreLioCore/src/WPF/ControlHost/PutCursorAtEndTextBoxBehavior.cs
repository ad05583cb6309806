namespace SyreLio.Core.WPF.ControlHost
{
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Interactivity;

  /// <summary>
  /// The put cursor at end text box behavior.
  /// </summary>
  public class PutCursorAtEndTextBoxBehavior : Behavior<UIElement>
  {
    /// <summary>
    /// The text box.
    /// </summary>
    private TextBox textBox;

    /// <summary>
    /// The on attached.
    /// </summary>
    protected override void OnAttached()
    {
      base.OnAttached();

      // The behavior does nothing unless it is attached to a TextBox.
      this.textBox = this.AssociatedObject as TextBox;

      if (this.textBox == null)
      {
        return;
      }

      this.textBox.GotFocus += this.TextBoxGotFocus;
    }

    /// <summary>
    /// The on detaching.
    /// </summary>
    protected override void OnDetaching()
    {
      if (this.textBox == null)
      {
        return;
      }

      // Unhooking the handler stops the detached behavior from still moving the caret.
      this.textBox.GotFocus -= this.TextBoxGotFocus;

      base.OnDetaching();
    }

    /// <summary>
    /// The text box got focus.
    /// </summary>
    /// <param name="sender">
    /// The sender.
    /// </param>
    /// <param name="routedEventArgs">
    /// The routed event args.
    /// </param>
    private void TextBoxGotFocus(object sender, RoutedEventArgs routedEventArgs)
    {
      // A caret index equal to the text length puts the cursor after the last character.
      this.textBox.CaretIndex = this.textBox.Text.Length;
    }
  }
}
