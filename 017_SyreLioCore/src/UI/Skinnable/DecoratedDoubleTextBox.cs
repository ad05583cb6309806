namespace SyreLio.Core.UI.Skinnable
{
	using System;
	using System.Windows.Forms;
	using SyreLio.Core.Base.Strings;

	/// <summary>
	/// This textbox only accepts double inputs 
	/// </summary>
	public class DecoratedDoubleTextBox : DecoratedTextBox
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DecoratedDoubleTextBox"/> class.
		/// </summary>
		public DecoratedDoubleTextBox()
		{
			// Subscribed after the base constructor has created the inner text box.
			this.InnerControl().TextChanged += DecoratedDoubleTextBox_TextChanged;
			this.InnerControl().KeyDown += DecoratedDoubleTextBox_KeyDown;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DecoratedDoubleTextBox"/> class.
		/// </summary>
		/// <param name="imagesRoot">The images root.</param>
		public DecoratedDoubleTextBox(string imagesRoot) : base(imagesRoot)
		{
			this.InnerControl().TextChanged += DecoratedDoubleTextBox_TextChanged;
			this.InnerControl().KeyDown += DecoratedDoubleTextBox_KeyDown;
		}

		public override string Text
		{
			get 
			{
				return InnerControl().Text;
			}

			set
			{
				InnerControl().Text = value;
			}
		}

		/// <summary>
		/// Hides the inherited Enabled instead of overriding it. Through a Control reference, the
		/// panel's own Enabled is used.
		/// </summary>
		public bool Enabled
		{
			get
			{
				return InnerControl().Enabled;
			}
			set
			{
				InnerControl().Enabled = value;
			}
		}

		/// <summary>
		/// Each change must still parse as a double, or the text is rolled back.
		/// </summary>
		private void DecoratedDoubleTextBox_TextChanged(object sender, EventArgs e)
		{
			TextBox textBox = sender as TextBox;
			if (textBox != null)
			{
				double result;
				bool isDouble = StringHelper.TryParseDouble(textBox.Text, out result);
				if (isDouble)
				{
					return;
				}
				else
				{
					// Restores the text captured on the last KeyDown and puts the caret at the
					// end.
					textBox.Text = OldStringValue;
					textBox.Select(textBox.Text.Length, 0);
				}
			}
		}

		private void DecoratedDoubleTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			TextBox textBox = sender as TextBox;
			if (textBox != null)
			{
				// Captures the text before the keystroke changes it, so it is available for
				// rollback.
				OldStringValue = textBox.Text;
			}
		}

		private string OldStringValue;
	}
}
