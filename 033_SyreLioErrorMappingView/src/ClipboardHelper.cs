using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.ErrorMapping.View.Properties;
using Clipboard = System.Windows.Clipboard;

namespace SyreLio.ErrorMapping.View
{
    /// <summary>
    /// Reads the clipboard's text as a table: one row per line, the values of a row separated by
    /// tabs (as spreadsheets copy cells).
    /// </summary>
    public static class ClipboardHelper
    {
        /// <summary>
        /// The rows of the clipboard's text; null, after telling the user, when the clipboard
        /// holds no text or cannot be read.
        /// </summary>
        public static List<string[]> ParseClipboardData()
        {
            string text = null;
            try
            {
                if (Clipboard.ContainsText())
                {
                    text = Clipboard.GetText();
                }
            }
            catch (System.Runtime.InteropServices.ExternalException)
            {
                text = null;
            }

            if (text == null)
            {
                MessagePanel.ShowErrorMessagePanel(string.Empty, Resources.ClipBoardParseException, MessageBoxButtons.OK);
                return null;
            }

            var rows = new List<string[]>();
            foreach (string line in text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None))
            {
                if (line.Length > 0)
                {
                    rows.Add(line.Split('\t'));
                }
            }
            return rows;
        }
    }
}
