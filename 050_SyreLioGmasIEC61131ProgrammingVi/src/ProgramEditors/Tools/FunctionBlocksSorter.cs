using System;
using System.Collections;
using System.Windows.Forms;

namespace SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools
{
    /// <summary>
    /// Orders the nodes of the blocks and enums trees by their text, ignoring case.
    /// </summary>
    public class FunctionBlocksSorter : IComparer
    {
        private static readonly FunctionBlocksSorter instance = new FunctionBlocksSorter();

        public static FunctionBlocksSorter GetInstance()
        {
            return instance;
        }

        public int Compare(object x, object y)
        {
            var first = x as TreeNode;
            var second = y as TreeNode;
            return string.Compare(first == null ? null : first.Text, second == null ? null : second.Text, StringComparison.OrdinalIgnoreCase);
        }
    }
}
