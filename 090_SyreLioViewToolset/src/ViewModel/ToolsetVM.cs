/*
 * Converts the current perspective's splitter positions, stored as percentages, into pixel sizes
 * for the main tool area using the last reported container size, and converts pixel sizes set by
 * the view back into percentages. OnSizeChanged stores that size, so the pixel values follow the
 * percentages as the container resizes. The view model also exposes the main tool frame, the
 * maximum main tool size and the tool layout.
 */
using System;
using System.Windows;

using SyreLio.Core.Base;
using SyreLio.Core.UI.ToolContainer;
using SyreLio.Perspectives.Model;
using SyreLio.Activity.Model.Toolset;
using SyreLio.Core.Model;

namespace SyreLio.View.Toolset.ViewModel
{
    #region Class ToolsetVM

    public class ToolsetVM : ObservableObject
    {
        #region Fields

        private ToolFrameVM _mainToolFrame;
        private IPerspective _CurrentPerspective;
        /// <summary>
        /// Last container size from OnSizeChanged and the base of every percent-to-pixel
        /// conversion; it keeps its default value until the first size event.
        /// </summary>
        private Size Size;
        private double _MaxMainToolHeight;
        private double _MaxMainToolWidth;
        private IToolsetModel _ToolsetModel;

        #endregion //Fields

        #region Constructors

        public ToolsetVM()
        {
            SetMainToolMaxSize(new Size(double.MaxValue, double.MaxValue));
        }

        #endregion Constructors

        #region Properties

        public ToolFrameVM MainToolFrame
        {
            get { return _mainToolFrame; }
            set
            {
                _mainToolFrame = value;
                RaisePropertyChanged("MainToolFrame");
            }
        }

        public IPerspective CurrentPerspective
        {
            get { return _CurrentPerspective; }
            set
            {
                _CurrentPerspective = value;
                // Width and height are derived from the perspective, so bindings must refresh them
                // when it changes.
                RaisePropertyChanged("CurrentPerspective");
                RaisePropertyChanged("MainToolWidth");
                RaisePropertyChanged("MainToolHeight");
            }
        }

        /// <summary>
        /// A vertical splitter scales the width and any other scales the height; NaN counts as 50
        /// percent. For example, 30 percent of a width of 800 gives 240, rounded to the nearest
        /// integer by Convert.ToInt32.
        /// </summary>
        private int GetFixedDistanceFromPercent(double percent, bool isVertical)
        {
            if (double.IsNaN(percent))
                percent = 50;

            if (isVertical)
                return Convert.ToInt32(percent * Size.Width / 100.0);
            else
                return Convert.ToInt32(percent * Size.Height / 100.0);
        }

        /// <summary>
        /// Inverse of GetFixedDistanceFromPercent, returning a fractional percentage: 240 pixels of
        /// a width of 800 gives 30.
        /// </summary>
        private double GetPercentDistanceFromFixed(int fixedDistance, bool isVertical)
        {
            if (isVertical)
                return (100 * fixedDistance) / Size.Width;
            else
                return (100 * fixedDistance) / Size.Height;
        }

        public double MainToolWidth
        {
            get
            {
                // Without a perspective a fixed 50 is returned whatever the container size.
                if (CurrentPerspective != null)
                {
                    double w = 0;

                    // Positions of 10 percent or less fall back to half the width.
                    if (CurrentPerspective.LeftSplitterPosition > 10)
                        w = GetFixedDistanceFromPercent(CurrentPerspective.LeftSplitterPosition, true);
                    else
                        w = GetFixedDistanceFromPercent(50, true);

                    return w;
                }
                else
                    return 50;
            }

            set
            {
                if (CurrentPerspective != null)
                {
                    // The value is truncated to whole pixels before conversion, so fractions are
                    // dropped.
                    CurrentPerspective.LeftSplitterPosition = GetPercentDistanceFromFixed((int)value, true);
                    RaisePropertyChanged("MainToolWidth");
                }
            }
        }

        public double MainToolHeight
        {
            get
            {
                if (CurrentPerspective != null)
                {
                    double h = 0;

                    // Positions of 10 percent or less fall back to half the height.
                    if (CurrentPerspective.VerticalSplitterPosition > 10)
                        h = GetFixedDistanceFromPercent(CurrentPerspective.VerticalSplitterPosition, false);
                    else
                        h = GetFixedDistanceFromPercent(50, false);

                    return h;
                }
                else
                    return 50;
            }

            set
            {
                if (CurrentPerspective != null)
                {
                    CurrentPerspective.VerticalSplitterPosition = GetPercentDistanceFromFixed((int)value, false);
                    RaisePropertyChanged("MainToolHeight");
                }
            }
        }

        /// <summary>
        /// Changes only through SetMainToolMaxSize, which the constructor calls with
        /// double.MaxValue in both dimensions.
        /// </summary>
        public double MaxMainToolHeight
        {
            get { return _MaxMainToolHeight; }
        }

        public double MaxMainToolWidth
        {
            get { return _MaxMainToolWidth; }
        }

        public ToolLayout ToolLayout
        {
            get
            {
                if (CurrentPerspective != null)
                    return CurrentPerspective.ToolLayout;
                // Horizontal layout is the default when no perspective is set.
                return ToolLayout.HorizontalTools;
            }
        }

        public IToolsetModel ToolsetModel
        {
            get { return _ToolsetModel; }
            set { _ToolsetModel = value; }
        }

        #endregion Properties

        #region Methods

        internal void SetMainToolMaxSize(Size size)
        {
            _MaxMainToolHeight = size.Height;
            _MaxMainToolWidth = size.Width;

            RaisePropertyChanged("MaxMainToolHeight");
            RaisePropertyChanged("MaxMainToolWidth");
        }

        /// <summary>
        /// Stores the new container size and refreshes both pixel values, while the perspective's
        /// percentages stay unchanged.
        /// </summary>
        public void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            Size = e.NewSize;

            RaisePropertyChanged("MainToolHeight");
            RaisePropertyChanged("MainToolWidth");
        }

        #endregion Methods
    }

    #endregion Class ToolsetVM
}
