namespace SyreLio.Core.UI.Skinnable
{
	#region Using Directives.

	using System;
	using System.Drawing;
	using System.Windows.Forms;

	#endregion

	/// <summary>
	/// DecoratedComboBox is a user Window control with a custom Windows combo box created inside that has a customized look and feel.
	/// </summary>
	public class DecoratedComboBox : DecoratedControlGeneric<ComboBox>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DecoratedComboBox"/> class.
		/// </summary>
		public DecoratedComboBox()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DecoratedComboBox"/> class.
		/// </summary>
		/// <param name="imagesRoot">The images root.</param>
		public DecoratedComboBox(string imagesRoot) : base(imagesRoot)
		{
		}

		/// <summary>
		/// Creates the combo box inside this user control.
		/// </summary>
		/// <returns> A combo box with custom properties</returns>
		public override ComboBox CreatePane()
		{
			// CreatePane runs inside the base constructor, before this class's constructor body.
			ComboBox comboBox = new ComboBox()
			{
				ForeColor = Color.Black,
				BackColor = Color.FromArgb(234, 238, 232),
			};
			// Events go to virtual methods, so subclasses change behavior by overriding rather
			// than subscribing.
			comboBox.MouseClick += OnMouseClick;
			comboBox.MouseDoubleClick += OnMouseDoubleClick;
			comboBox.SelectedIndexChanged += OnAfterSelect;
			comboBox.TextChanged += OnTextChanged;
			return comboBox;
		}

		/// <summary>
		/// Handles the TextChanged event of the comboBox control to save
		/// the text to the custom property SelectedText.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		protected virtual void OnTextChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Handles the SelectedIndexChanged event of the comboBox control.
		/// </summary>
		/// <param name="sender">The comboBox</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		protected virtual void OnAfterSelect(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Handles the MouseClick event of the comboBox control.
		/// </summary>
		/// <param name="sender">The comboBox</param>
		/// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
		protected virtual void OnMouseClick(object sender, MouseEventArgs e)
		{
		}

		/// <summary>
		/// Handles the MouseDoubleClick event of the comboBox control.
		/// </summary>
		/// <param name="sender">The comboBox</param>
		/// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
		protected virtual void OnMouseDoubleClick(object sender, MouseEventArgs e)
		{
		}

		/// <summary>
		/// this property provides a getter for Text in the inner comboBox
		/// </summary>
		public string SelectedText
		{
			// Returns the combo box's whole Text, not ComboBox.SelectedText.
			get { return InnerControl().Text; }
			set { InnerControl().Text = value; }
		}

		/// <summary>
		/// A public properties involving the combo box
		/// </summary>
		public int SelectedIndex
		{
			// -1 means no selection; values outside the item range throw
			// ArgumentOutOfRangeException.
			get { return InnerControl().SelectedIndex; }
			set { InnerControl().SelectedIndex = value; }
		}

		/// <summary>
		/// Adding an element to the combo box
		/// </summary>
		/// <param name="text">The text to add.</param>
		/// <returns>The index of the added item.</returns>
		public int AddText(string text)
		{
			// If the combo box is sorted, the returned index is the item's sorted position.
			return InnerControl().Items.Add(text);
		}

		/// <summary>
		/// Gets or sets the drop down style of the combobox.
		/// </summary>
		public ComboBoxStyle DropDownStyle
		{
			get { return InnerControl().DropDownStyle; }
			set { InnerControl().DropDownStyle = value; }
		}

		/// <summary>
		/// Get a count of how many item are in the combobox
		/// </summary>
		public int Count
		{
			// Counts list items only; free text typed into the box is not included.
			get { return InnerControl().Items.Count; }
		}
	}
}
