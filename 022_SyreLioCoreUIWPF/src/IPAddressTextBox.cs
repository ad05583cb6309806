using System.Collections.Generic;
using System.Windows.Controls;

namespace SyreLio.Core.UI.WPF
{
    /// <summary>
    /// Behavior of a textbox that only allows IP address characters: 0-9 and '.'
    /// </summary>
    public class IPAddressTextBox : TextBox
    {
        /// <summary>
        /// Only digits and dots are checked, so text such as "999..1" still passes; this limits
        /// characters, not address format.
        /// </summary>
        private List<char> _validCharacters = new List<char>{ '.', '0', '1', '2', '3', '4', '5', '6', '7', '8', '9'};

        public IPAddressTextBox() : base()
        {
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            foreach (var change in e.Changes)
            {
                for (int i = change.Offset; i < change.Offset+change.AddedLength; i++)
                {
                    // Any invalid character inside an inserted range removes the whole insertion,
                    // not just that character.
                    if (!_validCharacters.Contains(Text[i]))
                    {
                        //revert the new text to the text without the invalid characters
                        this.Text = this.Text.Remove(change.Offset, change.AddedLength);
                        // Setting Text above raises OnTextChanged again, so the remaining changes
                        // of this event are left unchecked.
                        return;
                    }
                }
            }
        }
    }
}
