/*
 * Base for commands that show a Windows Forms context menu defined by a ContextMenuModel loaded
 * lazily by menu name. Showing runs in a fixed order: UpdateContexMenuModel pushes the command
 * parameter into the top-level items and recomputes visibility, BuldContextMenuModel refills the
 * ContextMenuStrip found in the parameter from the visible items, and ShowContextMenu places it.
 * Subclasses give the menu name and may override the visibility hooks and CanShowContextMenu. The
 * parameter is typically an object array holding the strip, an optional control and an optional
 * point.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands;

namespace SyreLio.GmasIEC61131Programming.View.Menu
{
    public abstract class ContextMenuShowCommand : BaseCommandEx
    {
        /// <summary>
        /// Stays null while no file exists for the name, so every access of ContextMenuModel
        /// retries the load.
        /// </summary>
        private ContextMenuModel contextMenuModel;
        private string contextMenuName;

        protected ContextMenuShowCommand(string name)
        {
            contextMenuName = name;
        }

        public string Name
        {
            get
            {
                return contextMenuName;
            }
        }

        public ContextMenuModel ContextMenuModel
        {
            get
            {
                if (contextMenuModel == null)
                    LoadContextMenuModel();
                return contextMenuModel;
            }
        }

        public virtual bool CanShowContextMenu(object parameter)
        {
            return ContextMenuModel != null &&
                   ContextMenuModel.ItemsCount > 0;
        }

        public virtual void UpdateContexMenuModel(object parameter)
        {
            // Parameters are set on all top-level items first, so the visibility pass that follows
            // sees the new parameter on every item.
            foreach (var item in ContextMenuModel.Items)
            {
                item.CommandParameter = parameter;
            }
            foreach (var item in ContextMenuModel.Items)
            {
                UpdateContexMenuModelVisibility(item);
            }
        }

        public virtual void UpdateContexMenuModelVisibility(MenuItemModel itemModel)
        {
            UpdateContexMenuItemVisibility(itemModel);

            // Children of a hidden item are not visited and keep their previous IsVisible.
            if (itemModel.Items == null || !itemModel.IsVisible)
                return;

            foreach (var subitemModel in itemModel.Items)
            {
                UpdateContexMenuModelVisibility(subitemModel);
            }
        }

        public virtual void UpdateContexMenuItemVisibility(MenuItemModel itemModel)
        {
            // By default every visited item becomes visible; subclasses narrow this.
            itemModel.IsVisible = true;
        }

        public bool LoadContextMenuModel(string name)
        {
            contextMenuName = name;
            return LoadContextMenuModel();
        }

        public bool LoadContextMenuModel()
        {
            // The old model is disposed before the reload; when no file exists the field ends up
            // null and false is returned.
            if (contextMenuModel != null)
                contextMenuModel.Dispose();

            contextMenuModel = ContextMenuModel.CreateInstance(Name);

            return contextMenuModel != null;
        }
        
        protected bool BuldContextMenuModel(object parameter)
        {
            var menu = GetContextMenuStrip(parameter);
            if (menu == null)
                return false;

            // The strip is emptied, and its items disposed, before any check that can fail, so a
            // failed build leaves an empty menu.
            ClearToolStripMenu(menu);

            if (ContextMenuModel == null || ContextMenuModel.Items == null || ContextMenuModel.Items.Count == 0)
                return false;

            var items = PrepareMenuItems();
            if (items == null)
                return false;

            foreach (var item in items)
            {
                // Items that yield no ToolStripItem are skipped.
                var toolStripItem = item.ToolStripItem();
                if (toolStripItem != null) 
                    menu.Items.Add(toolStripItem);
            }

            return true;
        }

        private static void ClearToolStripMenu(ContextMenuStrip menu)
        {
            foreach (ToolStripItem item in menu.Items)
            {
                ToolStripItemHelper.DisposeToolStripItem(item);
            }
            menu.Items.Clear();
        }

        private System.Collections.Generic.IEnumerable<MenuItemModel> PrepareMenuItems()
        {
            // Only top-level visibility is filtered here. Example: [sep, A, sep, sep, B, sep]
            // loses its leading and trailing separators in the first loop, giving [A, sep, sep,
            // B]; the second loop drops one of the adjacent pair, giving [A, sep, B].
            var tmpContextMenu = ContextMenuModel.Items.Where(itemModel => itemModel.IsVisible).ToList();
            bool changed;
            do
            {
                changed = false;
                // Null means nothing worth showing: an empty list or a lone separator.
                if (tmpContextMenu.Count == 0 ||
                    (tmpContextMenu.Count == 1 && tmpContextMenu[0].IsSeparator))
                    return null;
                if (tmpContextMenu[0].IsSeparator)
                {
                    tmpContextMenu.RemoveAt(0);
                    changed = true;
                }
                if (tmpContextMenu.Count == 0 ||
                    (tmpContextMenu.Count == 1 && tmpContextMenu[0].IsSeparator))
                    return null;
                if (tmpContextMenu[tmpContextMenu.Count - 1].IsSeparator)
                {
                    tmpContextMenu.RemoveAt(tmpContextMenu.Count - 1);
                    changed = true;
                }
                if (tmpContextMenu.Count == 0 ||
                    (tmpContextMenu.Count == 1 && tmpContextMenu[0].IsSeparator))
                    return null;
            } while (changed);
            do
            {
                changed = false;
                // Removes one separator of the first adjacent pair, then rescans from the start
                // until no pair is left.
                for (int i = 0; i < tmpContextMenu.Count - 1; i++)
                {
                    if (tmpContextMenu[i].IsSeparator && tmpContextMenu[i + 1].IsSeparator)
                    {
                        tmpContextMenu.RemoveAt(i);
                        changed = true;
                        break;
                    }
                }
                if (tmpContextMenu.Count == 0 ||
                   (tmpContextMenu.Count == 1 && tmpContextMenu[0].IsSeparator))
                    return null;
            } while (changed);

            return tmpContextMenu;
        }

        public ContextMenuStrip BuildContextMenu(object parameter)
        {
            UpdateContexMenuModel(parameter);
            if (!BuldContextMenuModel(parameter))
                return null;

            // Returns the strip taken from the parameter, now refilled.
            return GetContextMenuStrip(parameter);
        }

        public void ShowContextMenu(object parameter)
        {
            var menu = GetContextMenuStrip(parameter);
            if (menu == null)
                return;
            var control = GetControl(parameter);
            var point = GetPoint(parameter);
            if (control != null)
            {
                // Point.Empty, which is (0,0), counts as no point, so a real point at the screen
                // origin is replaced by the mouse position; the screen point is then made relative
                // to the control.
                point = point != System.Drawing.Point.Empty ? point : Control.MousePosition;
                menu.Show(control, control.PointToClient(point));
            }
            else if (point != System.Drawing.Point.Empty)
            {
                menu.Show(point);
            }
            else
            {
                menu.Show(Control.MousePosition);
            }
        }

        public ContextMenuStrip GetContextMenuStrip(object parameter)
        {
            // Null when the conversion does not produce a ContextMenuStrip.
            return Convert(parameter, typeof(ContextMenuStrip), null) as ContextMenuStrip;
        }

        public Control GetControl(object parameter)
        {
            var parameters = parameter as object[];
            if (parameters == null)
                return null;

            // ContextMenuStrip is itself a Control, so it is excluded; the first other Control in
            // the array wins, and a non-array parameter gives null.
            return parameters.Select(value => new {value, control = value as Control}).Where(d => d.control != null).Where(d => !(d.value is ContextMenuStrip)).Select(d => d.control).FirstOrDefault();
        }

        public System.Drawing.Point GetPoint(object parameter)
        {
            var point = Convert(parameter, typeof(System.Drawing.Point), null);
            // Point.Empty when the conversion yields no Point.
            if (!(point is System.Drawing.Point))
                return System.Drawing.Point.Empty;
            return (System.Drawing.Point)point;
        }

        #region BaseCommandEx implementation

        public override void Execute(object parameter)
        {
            // Same steps as BuildContextMenu, then shows the menu; nothing is shown when the build
            // fails.
            UpdateContexMenuModel(parameter);
            if (!BuldContextMenuModel(parameter))
                return;

            ShowContextMenu(parameter);
        }

        public override bool CanExecute(object parameter)
        {
            // Requires a strip in the parameter before the subclass checks run.
            if (GetContextMenuStrip(parameter) == null)
                return false;

            return CanShowContextMenu(parameter);
        }

        #endregion
    }
}
