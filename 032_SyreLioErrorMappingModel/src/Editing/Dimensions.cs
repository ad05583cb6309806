using System.Collections.ObjectModel;

namespace SyreLio.ErrorMapping.Model.Editing
{
    /// <summary>
    /// Dimension 1 in the error mapping table
    /// </summary>
    public class Dimension1 : BetterObservableCollection<CellData>
    {
        /// <summary>
        /// The headers of the columm in the table
        /// A collection of all the header points 
        /// along the X axis
        /// </summary>
        public ObservableCollection<double> Headers { get; set; }

        /// <summary>
        /// CTor
        /// </summary>
        public Dimension1()
        {
            // Headers starts empty and is separate from the cells, so nothing keeps the count of X
            // headers equal to the number of cells.
            Headers = new ObservableCollection<double>();
        }
    }

    /// <summary>
    /// Dimension 2 in the error mapping table
    /// </summary>
    public class Dimension2 : BetterObservableCollection<Dimension1>
    {
        /// <summary>
        /// The headers of the columm in the table
        /// A collection of all the header points 
        /// along the Y axis
        /// </summary>
        public ObservableCollection<double> Headers { get; set; }

        /// <summary>
        /// CTor
        /// </summary>
        public Dimension2()
        {
            // Each item of this collection is a whole X row, so the Y headers pair with rows, and
            // nothing here ties the counts together.
            Headers = new ObservableCollection<double>();
        }
    }

    /// <summary>
    /// Dimension 3 in the error mapping table
    /// </summary>
    public class Dimension3 : BetterObservableCollection<Dimension2>
    {
        /// <summary>
        /// The headers of the columm in the table
        /// A collection of all the header points 
        /// along the Z axis
        /// </summary>
        public ObservableCollection<double> Headers { get; set; }

        /// <summary>
        /// CTor
        /// </summary>
        public Dimension3()
        {
            // Each item is a whole X by Y plane, giving the nesting Dimension3 of Dimension2 of
            // Dimension1 of CellData.
            Headers = new ObservableCollection<double>();
        }
    }
}
