/*
 * Works as a drop-down editor for enum-typed properties. SetData fills one of two lists from the
 * enum's public static fields and preselects the current value, and GetValue turns the user's
 * choice back into an enum value. Flags enums use the checked list so several members can be
 * combined, while other enums use the single-selection list, and only one of the two is visible.
 * SetData must run before GetValue or any handler, because it stores the editor service and the
 * type they use. The _noFire flag keeps the ItemCheck handler idle while the code changes check
 * states itself.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Common.Logging;
using SyreLio.Core.Base.Enums;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Resources.Properties;

namespace SyreLio.Core.UI.DynamicProperty
{
    public partial class EnumEditorControl : UserControl
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(EnumEditorControl));
        #region Fields
        /// <summary>
        /// Replaced by the edited property's type in SetData.
        /// </summary>
        private Type _type = Type.Missing.GetType();
        private IWindowsFormsEditorService _editorService = null;
        /// <summary>
        /// Position of the zero-valued member in the active list, or -1 when the enum has no
        /// browsable zero member.
        /// </summary>
        private int _noneIndex = -1;
        private bool _noFire = false;
        private bool _isFlagsEnum = false;
        /// <summary>
        /// Kept so GetValue can return the original value when the plain list has no selection.
        /// </summary>
        private int _value = 0;
        #endregion

        public EnumEditorControl()
        {
            InitializeComponent();
        }

        public void SetData(ITypeDescriptorContext context, IWindowsFormsEditorService editorService, int value)
        {
            _editorService = editorService;
            _type = context.PropertyDescriptor.PropertyType;
            _value = value;

            // Only a [Flags] enum switches to the checked list that allows several members.
            if (context.PropertyDescriptor.PropertyType.GetCustomAttributes(typeof(FlagsAttribute), false).Length > 0)
                _isFlagsEnum = true;

            lstEnumValue.Visible = !_isFlagsEnum;
            chklstEnumValue.Visible = _isFlagsEnum;

            chklstEnumValue.Items.Clear();
            lstEnumValue.Items.Clear();
            ListBox lstBox = _isFlagsEnum ? chklstEnumValue : lstEnumValue;

            var fields = _type.GetFields(BindingFlags.Public | BindingFlags.Static);
            var converter = TypeDescriptor.GetConverter(_type);
            // Raised for the whole fill so programmatic checks below do not reach the ItemCheck
            // rules.
            _noFire = true;

            foreach (var f in fields)
            {
                string Name = f.Name;
                string displayText = Name;
                string DispName = string.Empty;
                bool IsBrowsable = true;
                // Without an EnumItemAttribute, a member stays browsable and its extra text stays
                // empty.
                var attributes = f.GetCustomAttributes(typeof(EnumItemAttribute), false) as EnumItemAttribute[];
                if (attributes != null && attributes.Length > 0)
                {
                    IsBrowsable = attributes[0].Browsable;
                    // The resource text wins, and the attribute's Description is only a fallback
                    // when the resource lookup returns nothing.
                    string key = EnumTypeConverter.GetEnumResourceKey(_type.Name, Name, false);
                    DispName = Enums.ResourceManager.GetString(key);
                    if (string.IsNullOrEmpty(DispName))
                    {
                        log.Warn(string.Format("The Enum='{0}' with the value='{1}' key='{2}' not found in 'SyreLio.Core.Resources.Properties.Enums' ", _type.Name, Name, key));
                        if (attributes[0].Description != null)
                            DispName = attributes[0].Description;
                    }
                }

                if (IsBrowsable)
                {
                    displayText = converter.ConvertToString(f.GetValue(null));
                    // This unboxing cast needs an int-backed enum, and the zero member's position
                    // is what ItemCheck treats as "none".
                    if ((int)f.GetValue(null) == 0)
                        _noneIndex = lstBox.Items.Count;
                    // Argument order puts the converter text in DispName, which ToString shows in
                    // the list, and the resource or attribute text in Description. Index equals
                    // the item's list position.
                    lstBox.Items.Add(new EnumItemData(Name, displayText, DispName, lstBox.Items.Count));
                }
            }

            // Format "G" gives member names joined by commas. For a flags value 5 with A=1 and B=4
            // it yields "A, B", which splits and trims to A and B. An undefined plain value yields
            // digits that match no name, so nothing is selected.
            string[] items = Enum.Format(_type, value, "G").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string s in items)
            {
                string enumValue = s.Trim();
                for (int i = 0; i < lstBox.Items.Count; i++)
                {
                    EnumItemData item = (EnumItemData)lstBox.Items[i];
                    if (string.Compare(item.Name, enumValue, true) == 0)
                    {
                        if (lstBox is CheckedListBox)
                        {
                            CheckedListBox lb = (CheckedListBox)lstBox;
                            lb.SetItemChecked(item.Index, true);
                        }
                        else
                        {
                            lstBox.SetSelected(item.Index, true);
                        }
                        break;
                    }
                }
            }
            if (_isFlagsEnum)
            {
                // Highlights the first row so the labels show a text, and SelectedIndexChanged is
                // not blocked by _noFire.
                lstBox.SetSelected(0, true);
            }
            _noFire = false;
        }

        public object GetValue()
        {
            if (_isFlagsEnum)
            {
                StringBuilder sb = new StringBuilder(100);
                foreach (object obj in chklstEnumValue.CheckedItems)
                {
                    EnumItemData item = (EnumItemData)obj;
                    if (sb.Length > 0)
                        sb.Append(",");
                    sb.Append(item.Name);
                }
                // The checked names are joined with commas, as in "A,B", and parsed back into the
                // combined flags value.
                return StringHelper.ParseEnum(_type, sb.ToString());
            }
            else
            {
                EnumItemData item = (EnumItemData)lstEnumValue.SelectedItem;
                if (item == null)
                    return Enum.ToObject(_type, _value);
                return StringHelper.ParseEnum(_type, item.Name);
            }
        }

        /// <summary>
        /// Also wired to single clicks on the plain list, so picking a non-flags value closes the
        /// drop-down at once.
        /// </summary>
        private void chklstEnumValue_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            _editorService.CloseDropDown();
        }

        private void chklstEnumValue_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // SetItemChecked below raises ItemCheck again, and this return stops that from
            // recursing.
            if (_noFire) return;

            // ignore unchecks of the only selection
            if (e.NewValue == CheckState.Unchecked &&
                chklstEnumValue.CheckedItems.Count == 1)
            {
                // ItemCheck fires before the change, so a count of 1 means the last checked item
                // is being cleared. Restoring NewValue keeps at least one member checked.
                e.NewValue = CheckState.Checked;
                return;
            }

            _noFire = true;
            // Checking the zero member clears every other item, and checking any other member
            // clears the zero member.
            if (e.Index == _noneIndex)
            {
                for (int i = 0; i < chklstEnumValue.Items.Count; i++)
                    chklstEnumValue.SetItemChecked(i, i == e.Index);
            }
            else
            {
                if (_noneIndex != -1)
                {
                    chklstEnumValue.SetItemChecked(_noneIndex, false);
                }
            }
            _noFire = false;
        }

        /// <summary>
        /// Shared by both lists. It shows the selected item's converter text in bold and its
        /// resource text below it.
        /// </summary>
        private void lstEnumValue_SelectedIndexChanged(object sender, EventArgs e)
        {
            ListBox listBox = (ListBox)sender;
            EnumItemData data = (EnumItemData)listBox.SelectedItem;
            lblDispName.Text = data.DispName;
            lblDesc.Text = data.Description;
        }

        /// <summary>
        /// ListBox shows DispName through ToString. Index is -1 unless a position is given.
        /// </summary>
        private class EnumItemData
        {
            public EnumItemData()
            {
                Index = -1;
                Description = string.Empty;
                Name = string.Empty;
                DispName = string.Empty;
            }
            public EnumItemData(string name, string dispayName, string description)
            {
                Index = -1;
                Name = name;
                DispName = dispayName;
                Description = description;
                
            }
            public EnumItemData(string name, string dispayName, string description, int position)
            {
                Name = name;
                DispName = dispayName;
                Description = description;
                Index = position;
            }
            public string Name { get; set; }
            public string DispName { get; set; }
            public string Description { get; set; }
            public int Index { get; set; }
            public override string ToString()
            {
                return DispName;
            }
        }
    }
}
