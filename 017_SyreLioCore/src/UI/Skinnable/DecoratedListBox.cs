namespace SyreLio.Core.UI.Skinnable
{
	#region Using Directives.

	using System;
	using System.Drawing;
	using System.Windows.Forms;

	#endregion

	/// <summary>
	/// DecoratedListBox class is a user control with a Windows list box created inside.  
	/// This control has a customized look and feel.
	/// </summary>
	public class DecoratedListBox : DecoratedControlGeneric<ListBox>
	{	
		/// <summary>
		/// Initializes a new instance of the <see cref="DecoratedListBox"/> class.
		/// </summary>
		public DecoratedListBox()
		{}

		/// <summary>
		/// Initializes a new instance of the <see cref="DecoratedListBox"/> class.
		/// </summary>
		/// <param name="imagesRoot">The images root.</param>
		public DecoratedListBox(string imagesRoot) : base(imagesRoot)
		{}

		/// <summary>
		/// Creates the list box inside this user control.
		/// </summary>
		/// <returns> A list box with custom properties</returns>
		public override ListBox CreatePane()
		{
			// Borderless because the surrounding panel draws the frame.
			ListBox listBox = new ListBox()
			{
				ForeColor = Color.Black,
				BackColor = Color.FromArgb(234, 238, 232),
				BorderStyle = BorderStyle.None,
			};
			// Events go to virtual methods, so subclasses change behavior by overriding rather
			// than subscribing.
			listBox.SelectedIndexChanged += OnAfterSelect;
			listBox.MouseClick += OnMouseClick;
			listBox.MouseDoubleClick += OnMouseDoubleClick;
			return listBox;
		}

		/// <summary>
		/// Gets or sets the selected item.
		/// </summary>
		/// <value>The selected item.</value>
		public object SelectedItem
		{
			// Reads the inner list box; a null result means nothing is selected.
			get { return InnerControl().SelectedItem; }
			set { InnerControl().SelectedItem = value; }
		}

		/// <summary>
		/// Gets or sets the index of the selected.
		/// </summary>
		/// <value>The index of the selected.</value>
		public int SelectedIndex
		{
			// -1 means no selection; values outside the item range throw
			// ArgumentOutOfRangeException.
			get { return InnerControl().SelectedIndex; }
			set { InnerControl().SelectedIndex = value; }
		}

		/// <summary>
		/// Adds the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		public void Add(object value)
		{
			// Items are shown through their ToString result.
			InnerControl().Items.Add(value);
		}

		/// <summary>
		/// Handles the SelectedIndexChanged event of the listBox control.
		/// </summary>
		/// <param name="sender">The listBox.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		protected virtual void OnAfterSelect(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Handles the MouseClick event of the listBox control.
		/// </summary>
		/// <param name="sender">The listBox.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
		protected virtual void OnMouseClick(object sender, MouseEventArgs e)
		{
		}

		/// <summary>
		/// Handles the MouseDoubleClick event of the listBox control.
		/// </summary>
		/// <param name="sender">The listBox.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
		protected virtual void OnMouseDoubleClick(object sender, MouseEventArgs e)
		{
		}
	}
}
