namespace SyreLio.Core.WPF.ControlHost
{
  using System;
  using System.Windows.Controls;
  using System.Windows.Media;

  /// <summary>
  /// Interaction logic for MessagePanel.xaml
  /// </summary>
  public partial class MessagePanel : UserControl
  {
    /// <summary>
    /// The message model.
    /// </summary>
    private readonly MessageModel model;

    /// <summary>
    /// Initializes a new instance of the <see cref="MessagePanel"/> class. 
    /// </summary>
    public MessagePanel()
    {
      this.InitializeComponent();
      this.model = new MessageModel();
      // Bindings read this instance, so a model passed in later is copied field by field rather
      // than replacing it.
      this.DataContext = this.model;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MessagePanel"/> class.
    /// </summary>
    /// <param name="model">
    /// The model.
    /// </param>
    public MessagePanel(MessageModel model)
      : this()
    {
      this.Model = model;
    }

    /// <summary>
    /// Gets the Model.
    /// </summary>
    public MessageModel Model
    {
      get
      {
        return this.model;
      }

      private set
      {
        if (value == null)
        {
          return;
        }

        this.Model.Icon = value.Icon;
        this.Model.Image = value.Image;
        this.Model.Title = value.Title;
        this.Model.Text = value.Text;
        // Buttons are not copied; the hosting window defines them.
        this.Model.Result = value.Result;
        // Size is measured only after the text has been copied in.
        this.CalculateSize();
      }
    }

    /// <summary>
    /// Calculates the size of the message panel.
    /// </summary>
    public void CalculateSize()
    {
      // Empty text keeps the size set in the layout.
      if (string.IsNullOrEmpty(this.Model.Text))
      {
        return;
      }

      var formattedText = new FormattedText(
        this.Model.Text,
        System.Globalization.CultureInfo.CurrentCulture,
        System.Windows.FlowDirection.LeftToRight,
        new Typeface(
          this.MessageTextBlock.FontFamily,
          this.MessageTextBlock.FontStyle,
          this.MessageTextBlock.FontWeight,
          this.MessageTextBlock.FontStretch),
        this.MessageTextBlock.FontSize,
        Brushes.Black);
      // 72 covers the 64-pixel image column plus 8 of margin. Text 200 wide gives a panel width of
      // 272.
      this.Width = 72.0d + formattedText.Width;
      // The height is never less than the image column. Text 20 high gives max(64, 28) = 64.
      this.Height = Math.Max(64.0d, 8.0d + formattedText.Height);
    }
  }
}
