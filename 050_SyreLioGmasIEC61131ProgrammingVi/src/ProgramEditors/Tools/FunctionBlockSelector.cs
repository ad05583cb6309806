using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools
{
    /// <summary>
    /// Dialog to pick the block that replaces the one under the cursor: it lists the blocks the
    /// project knows (its own and those of its libraries), with the current one selected.
    /// </summary>
    public class FunctionBlockSelector : Form
    {
        private readonly ListBox listBlocks;
        private readonly List<FBItem> blocks;

        public FunctionBlockSelector(string currentName, ProjectModel project)
        {
            Text = currentName;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            Width = 320;
            Height = 400;

            blocks = CollectBlocks(project == null ? null : project.FunctionBlocks)
                .GroupBy(item => item.Name, StringComparer.OrdinalIgnoreCase)
                .Select(group => group.First())
                .OrderBy(item => item.Name, StringComparer.OrdinalIgnoreCase)
                .ToList();

            listBlocks = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
            listBlocks.Items.AddRange(blocks.Select(item => (object)item.Name).ToArray());
            listBlocks.SelectedIndex = blocks.FindIndex(item => string.Compare(item.Name, currentName, StringComparison.OrdinalIgnoreCase) == 0);
            listBlocks.DoubleClick += (sender, e) => { if (SelectedItem != null) DialogResult = DialogResult.OK; };

            var buttonOk = new Button { Text = Properties.Resources.ControlHostWindow_ShowModal_OK, DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            var buttonCancel = new Button { Text = Properties.Resources.ShowModal_Cancel, DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = buttonOk.Height };
            buttons.Controls.Add(buttonOk);
            buttons.Controls.Add(buttonCancel);
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;

            Controls.Add(listBlocks);
            Controls.Add(buttons);
        }

        /// <summary>
        /// The chosen block, null when none is selected.
        /// </summary>
        public FBItem SelectedItem
        {
            get { return listBlocks.SelectedIndex < 0 ? null : blocks[listBlocks.SelectedIndex]; }
        }

        public string SelectedName
        {
            get { return SelectedItem == null ? string.Empty : SelectedItem.Name; }
        }

        private static IEnumerable<FBItem> CollectBlocks(OrderedDictionary dictionary)
        {
            if (dictionary == null)
            {
                yield break;
            }
            foreach (DictionaryEntry entry in dictionary)
            {
                var item = entry.Value as FBItem;
                if (item != null)
                {
                    yield return item;
                    continue;
                }
                var library = entry.Value as FBLibrary;
                if (library != null)
                {
                    foreach (var libraryItem in CollectBlocks(library.Items))
                    {
                        yield return libraryItem;
                    }
                }
            }
        }
    }
}
