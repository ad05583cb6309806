/*
 * Entries for a recently used FB list. RecentlyUsedFB copies the display fields of a tree node, so
 * it can outlive that node and rebuild a fresh one later. CircularBufferFB keeps these entries in
 * a CircularBuffer with a default capacity of eight. Two entries are equal when their names match
 * without regard to case, so "ADD" and "add" count as the same entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.Helper.Tools;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools
{
    /// <summary>
    /// The recently used fb.
    /// </summary>
    public class RecentlyUsedFB
    {
        #region Constructors and Destructors

        public RecentlyUsedFB(string name, string tag, string toolTip, int image)
        {
            this.Name = name;
            // Text starts out equal to the name, and ToNode uses Text as the visible node label.
            this.Text = name;
            this.Tag = tag;
            this.ToolTip = toolTip;
            this.Image = image;
        }

        /// <summary>
        /// Tag is cast to string, so a node whose Tag holds another type throws
        /// InvalidCastException, while a null Tag passes through as null.
        /// </summary>
        public RecentlyUsedFB(TreeNode node)
            : this(node.Name, (string)node.Tag, node.ToolTipText, node.ImageIndex)
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The text.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// The tool tip text.
        /// </summary>
        public string ToolTip { get; set; }

        /// <summary>
        /// The tag.
        /// </summary>
        public string Tag { get; set; }

        public int Image { get; set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Lets a TreeNode be used where a RecentlyUsedFB is expected; a null node converts to null
        /// instead of reaching the constructor and throwing there.
        /// </summary>
        public static implicit operator RecentlyUsedFB(TreeNode node)
        {
            return node != null ? new RecentlyUsedFB(node) : null;
        }

        /// <summary>
        /// Builds a new node on each call and uses one image index for both the normal and the
        /// selected state.
        /// </summary>
        public TreeNode ToNode()
        {
            return new TreeNode(this.Text)
                {
                    Tag = this.Tag, Name = this.Name, ImageIndex = this.Image, SelectedImageIndex = this.Image, ToolTipText = this.ToolTip 
                };
        }

        /// <summary>
        /// String representation.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public override string ToString()
        {
            return this.Name;
        }

        #endregion

        #region Methods

        public override bool Equals(object obj)
        {
            if (Object.ReferenceEquals(null, obj))
            {
                return false;
            }

            // Requires an exact type match, so an instance of a derived type never equals a base
            // instance, even with the same name.
            if (this.GetType() != obj.GetType())
            {
                return false;
            }

            var item = (RecentlyUsedFB)obj;
            return string.Compare(this.Name, item.Name, StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        public override int GetHashCode()
        {
            // A null or empty name hashes to 0.
            return string.IsNullOrEmpty(this.Name) ? 0 : this.Name.GetHashCode();
        }

        #endregion
    }

    /// <summary>
    /// Used function blocks list history
    /// </summary>
    public class CircularBufferFB : CircularBuffer<RecentlyUsedFB>
    {
        #region Constructors and Destructors

        public CircularBufferFB(int capacity = 8)
            : base(capacity)
        {
        }

        /// <summary>
        /// Keeps entries whose name contains the filter anywhere, ignoring case (the filter "dd"
        /// matches "ADD"); a null or empty filter keeps all. Each kept entry goes out through
        /// ToNode and back through the implicit conversion, so the list holds new objects rather
        /// than the buffer's own, with Text reset to Name.
        /// </summary>
        public List<RecentlyUsedFB> ApplyFilter(string filter)
        {
            return
                this.Where(fb => string.IsNullOrEmpty(filter) || fb.Name.IndexOf(filter, StringComparison.InvariantCultureIgnoreCase) != -1)
                    .Select(fb => fb.ToNode())
                    .Select(dummy => (RecentlyUsedFB)dummy)
                    .ToList();
        }

        #endregion
    }
}
