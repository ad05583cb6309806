using System;
using System.Windows;
using SyreLio.Core.UI.WPF.TreeGrid.Tree;

namespace SyreLio.Core.PropertyGrid
{
/// <summary>
    /// A dependency-property that represents a textbox that shows an
	/// matrix's item.
    /// </summary>
    public class MatrixValueTextBox : System.Windows.Controls.TextBox
    {
        /// <summary>
        /// Cell in row ParentIndex, column Index of a matrix bound through the DataContext's
        /// indexer.
        /// </summary>
        public static readonly DependencyProperty IndexProperty = DependencyProperty.Register("Index",
            typeof(int),
            typeof(MatrixValueTextBox),
            new UIPropertyMetadata(-1, IndexChanged));

		public static readonly DependencyProperty ParentIndexIndexProperty = DependencyProperty.Register("ParentIndex",
		 typeof(int),
		 typeof(MatrixValueTextBox),
		 new UIPropertyMetadata(-1, ParentIndexChanged));


        #region Properties

        public int Index
        {
            get { return (int)GetValue(IndexProperty); }
            set { SetValue(IndexProperty, value); }

        }
		public int ParentIndex
		{
			get { return (int)GetValue(ParentIndexIndexProperty); }
			set { SetValue(ParentIndexIndexProperty, value); }

		}

        #endregion

        #region Private Methods

        /// <summary>
        /// Sets Index value and updates binding.
        /// </summary>
        private static void IndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MatrixValueTextBox current = d as MatrixValueTextBox;
			// Each index change rebuilds the binding using the other index as it stands now. Until
			// both are set, the path holds -1, e.g. "[-1][4]".
			SetBinding(e.NewValue.ToString(), current.ParentIndex.ToString() ,current);
        }

		/// <summary>
		/// Sets parentIndex value and updates binding.
		/// </summary>
		private static void ParentIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			MatrixValueTextBox current = d as MatrixValueTextBox;
			SetBinding(current.Index.ToString(), e.NewValue.ToString(), current);
		}

        /// <summary>
        /// Binds the text to the matrix item at [parentIndex][index].
        /// </summary>
        public static void SetBinding(string index, string parentIndex, MatrixValueTextBox textBox)
        {
			// For example, ParentIndex 1 and Index 4 give the path "[1][4]".
			textBox.SetBinding(System.Windows.Controls.TextBox.TextProperty, "[" + parentIndex + "][" + index + "]");
        }

        #endregion
    }
}
