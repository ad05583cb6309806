namespace SyreLio.Core.WPF.ControlHost
{
  using System;
  using System.Windows;
  using System.Windows.Forms;
  using System.Windows.Interop;
  using System.Windows.Media.Imaging;

  using SyreLio.Core.Resources.Properties;
  using SyreLio.Core.UI;
  using SyreLio.Core.UI.DynamicDialog;

  /// <summary>
  /// The message model helper.
  /// </summary>
  public static class MessageModelHelper
  {
    /// <summary>
    /// Show the Message Panel.
    /// </summary>
    /// <param name="model">
    /// The model.
    /// </param>
    /// <returns>
    /// The <see cref="MessageResult"/>.
    /// </returns>
    public static MessageResult Show(this MessageModel model)
    {
      // A null model shows nothing and reports no choice.
      if (model == null)
      {
        return MessageResult.None;
      }

      DialogButtonModel[] buttonsModes;

      if (model.Buttons != null)
      {
        // At most three buttons are shown and any extra labels are ignored. An empty array gives a
        // panel with no buttons.
        var buttonCount = Math.Min(model.Buttons.Length, 3);
        buttonsModes = new DialogButtonModel[buttonCount];

        for (var i = 0; i < buttonCount; i++)
        {
          var isButtonSelected = false;
          var dialogResult = DialogResult.None;
          // The label's position decides the DialogResult it carries, not its text. The first
          // label maps to Cancel, the second to No and the third to Yes, so the switch after the
          // panel closes can turn the result back into First, Second or Third button.
          switch (i)
          {
            case 0:
              dialogResult = DialogResult.Cancel;
              isButtonSelected = model.Result == MessageResult.FirstButton;
              break;

            case 1:
              dialogResult = DialogResult.No;
              isButtonSelected = model.Result == MessageResult.SecondButton;
              break;

            case 2:
              dialogResult = DialogResult.Yes;
              isButtonSelected = model.Result == MessageResult.ThirdButton;
              break;
          }

          // Labels are stored in reverse order. With two labels, Buttons[0] goes into slot 1 and
          // Buttons[1] into slot 0.
          buttonsModes[buttonCount - i - 1] = new DialogButtonModel(
            model.Buttons[i],
            dialogResult,
            true,
            isButtonSelected,
            string.Compare(
              model.Buttons[i],
              Resources.Ok,
              StringComparison.InvariantCultureIgnoreCase) == 0,
            string.Compare(
              model.Buttons[i],
              Resources.No,
              StringComparison.InvariantCultureIgnoreCase) == 0
            || string.Compare(
              model.Buttons[i],
              Resources.Cancel,
              StringComparison.InvariantCultureIgnoreCase) == 0);
        }
      }
      else
      {
        // With no labels, a single close button returning OK is shown. OK falls to the default
        // branch below, so the result is None.
        buttonsModes = new[] { new DialogButtonModel(Resources.CloseTXT_DialogResultOK, DialogResult.OK, true) };
      }

      var result = SyreLio.Core.UI.DynamicDialog.MessagePanel.ShowMessagePanel(model.Title, model.Text, buttonsModes, model.IconMB);
      // This is the inverse of the index mapping above. Any other result, such as closing without
      // a button, gives None.
      switch (result)
      {
        case DialogResult.Yes:
          model.Result = MessageResult.ThirdButton;
          break;
        case DialogResult.No:
          model.Result = MessageResult.SecondButton;
          break;
        case DialogResult.Cancel:
          model.Result = MessageResult.FirstButton;
          break;
        default:
          model.Result = MessageResult.None;
          break;
      }

      // The choice is also written back into the model, so the caller's instance holds it
      // afterwards.
      return model.Result;
    }

    /// <summary>
    /// Shows a Information message panel with the given message and the given title.
    /// </summary>
    /// <param name="message">
    /// The message to show.
    /// </param>
    /// <param name="title">
    /// The title to show.
    /// </param>
    public static void ShowMessage(string message, string title)
    {
      var mm = new MessageModel
      {
        Text = message,
        Title = title,
        Icon = MessageIcon.Information,
        Result = MessageResult.FirstButton,
        Buttons = new[] { Resources.CloseTXT_DialogResultOK }
      };
      Show(mm);
    }

    /// <summary>
    /// Shows a Information message panel with the given message and the given title.
    /// </summary>
    /// <param name="message">
    /// The message to show.
    /// </param>
    /// <param name="title">
    /// The title to show.
    /// </param>
    /// <param name="image">
    /// The image to show.
    /// </param>
    public static void ShowMessage(string message, string title, BitmapImage image)
    {
      var mm = new MessageModel
      {
        Text = message,
        Title = title,
        Icon = image == null ? MessageIcon.Information : MessageIcon.Image,
        Image = image,
        Result = MessageResult.FirstButton,
        Buttons = new[] { Resources.CloseTXT_DialogResultOK }
      };

      // This overload builds its own ControlHostWindow around a MessagePanel so the picture can be
      // shown, instead of going through Show. Its result is not read.
      var window = new ControlHostWindow(new MessagePanel(mm), MessageResult.FirstButton) { Title = mm.Title, Result = mm.Result, ResizeMode = ResizeMode.NoResize };

      if (mm.Buttons != null)
      {
        // The same three-button limit as in Show applies here.
        for (uint i = 0; i < mm.Buttons.Length && i < 3; i++)
        {
          window.DefineButton(i, mm.Buttons[i]);
        }
      }

      // Setting the owner through the native handle keeps the dialog tied to the main window while
      // it is modal.
      var ownerHandle = new WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;
      new WindowInteropHelper(window) { Owner = ownerHandle };
      window.ShowDialog();
    }

    /// <summary>
    /// Shows a Warning message panel with the given message and the given title.
    /// </summary>
    /// <param name="message">
    /// The message to show.
    /// </param>
    /// <param name="title">
    /// The title to show.
    /// </param>
    public static void ShowWarningMessage(string message, string title = "EAS II")
    {
      var mm = new MessageModel
      {
        Text = message,
        Title = title,
        Icon = MessageIcon.Warning,
        Result = MessageResult.FirstButton,
        Buttons = new[] { Resources.CloseTXT_DialogResultOK }
      };
      Show(mm);
    }

    /// <summary>
    /// Shows a Error message panel with the given message and the given title.
    /// </summary>
    /// <param name="message">
    /// The message to show.
    /// </param>
    /// <param name="title">
    /// The title to show.
    /// </param>
    public static void ShowErrorMessage(string message, string title = "EAS II")
    {
      var mm = new MessageModel
      {
        Text = message,
        Title = title,
        Icon = MessageIcon.Error,
        Result = MessageResult.FirstButton,
        Buttons = new[] { Resources.CloseTXT_DialogResultOK }
      };
      Show(mm);
    }

    /// <summary>
    /// Shows yes/no question.
    /// </summary>
    /// <param name="question">
    /// The question.
    /// </param>
    /// <param name="title">
    /// The title.
    /// </param>
    /// <returns>
    /// The <see cref="bool"/>.
    /// True if yes selected.
    /// </returns>
    public static bool ShowQuestionMessage(string question, string title = "EAS II")
    {
      // The second label is Yes, and Show maps the second button back to SecondButton, so true
      // means Yes.
      var mm = new MessageModel
      {
        Text = question,
        Title = title,
        Icon = MessageIcon.Question,
        Result = MessageResult.SecondButton,
        Buttons = new[] { Resources.No, Resources.Yes }
      };

      return Show(mm) == MessageResult.SecondButton;
    }

    /// <summary>
    /// Shows yes/no question.
    /// </summary>
    /// <param name="question">
    /// The question.
    /// </param>
    /// <param name="icon">
    /// The icon.
    /// </param>
    /// <param name="title">
    /// The Title.
    /// </param>
    /// <returns>
    /// The <see cref="bool"/>.
    /// True if yes is selected.
    /// </returns>
    public static bool ShowQuestionMessage(string question, MessageIcon icon, string title = "EAS II")
    {
      var mm = new MessageModel
      {
        Text = question,
        Title = title,
        Icon = icon,
        Result = MessageResult.SecondButton,
        Buttons = new[] { Resources.No, Resources.Yes }
      };
      return Show(mm) == MessageResult.SecondButton;
    }

    /// <summary>
    /// Splits (long) messages at dots.
    /// </summary>
    /// <param name="text">
    /// The text.
    /// </param>
    /// <returns>
    /// The formated text.
    /// </returns>
    public static string PrepareTextMessage(string text)
    {
      text = text.Replace(".", ".\n");
      text = text.Replace(". ", ".\n");
      text = text.Replace("!", "!\n");
      text = text.Replace("! ", "!\n");
      text = text.Replace("?", "?\n");
      text = text.Replace("? ", "?\n");
      // Trim drops the line break added after a final mark, so "Saved." becomes "Saved.\n" and
      // then "Saved." again.
      return text.Trim();
    }
  }
}
