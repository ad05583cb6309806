namespace SyreLio.Core.UI.Skinnable
{
	#region Using Directives.

	using System.Drawing;
	using System.Windows.Forms;

	#endregion

	/// <summary>
	/// A skinnable panel that hosts a borderless text box.
	/// </summary>
	public class DecoratedTextBox : DecoratedControlGeneric<TextBox>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DecoratedTextBox"/> class.
		/// </summary>
		public DecoratedTextBox()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DecoratedTextBox"/> class.
		/// </summary>
		/// <param name="imagesRoot">The images root.</param>
		public DecoratedTextBox(string imagesRoot) : base(imagesRoot)
		{
		}

		/// <summary>
		/// Create pane
		/// </summary>
		/// <returns>A text box with custom properties.</returns>
		public override TextBox CreatePane()
		{
			// A white field inside the tinted panel; no border, since the panel draws the frame.
			TextBox textBox = new TextBox()
			{
				ForeColor = Color.Black,
				BackColor = Color.FromArgb(255, 255, 255),
				BorderStyle = BorderStyle.None,
			};

			return textBox;
		}
	}
}
