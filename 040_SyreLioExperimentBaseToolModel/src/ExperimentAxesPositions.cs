/*
 * Keeps a list of axis positions for display, each pairing a target with its last known position,
 * and exposes a sorted collection view over that list. Replacing the AxesPositions collection
 * rebuilds the view, sorted ascending by the target's Name, before announcing the new collection.
 * Both classes route PropertyChanged through DispatchService.Invoke. AxisPosition turns Position
 * and HasPos into a display string, PositionFormat, and that derived property is what its value
 * changes announce.
 */
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace SyreLio.ExperimentBaseTool.Model
{
    public class ExperimentAxesPositions : INotifyPropertyChanged
    {
        /// <summary>
        /// Stays null until AxesPositions is assigned a collection different from the current one;
        /// the collection created by the field initializer gets no view here.
        /// </summary>
        private ICollectionView axesPositionsView;
        private ObservableCollection<AxisPosition> axesPositions = new ObservableCollection<AxisPosition>();

        /// <summary>
        /// Gets or sets the Gmas target. 
        /// </summary>
        public MaestroTargetModel GmasTarget { get; set; }

        /// <summary>
        /// Gets or sets the axes view. 
        /// </summary>
        public ICollectionView AxesPositionsView
        {
            get
            {
                return axesPositionsView;
            }
            set
            {
                axesPositionsView = value;
                OnPropertyChanged("AxesPositionsView");
            }
        }

        /// <summary>
        /// Gets or sets the axes positions. 
        /// </summary>
        public ObservableCollection<AxisPosition> AxesPositions
        {
            get { return axesPositions; }
            set
            {
                if (axesPositions != value)
                {
                    axesPositions = value;
                    // The view is rebuilt before PropertyChanged fires, so a listener reacting to
                    // AxesPositions already finds the matching AxesPositionsView.
                    RefreshAxesPositionsView();  // Refresh state mapping
                    OnPropertyChanged("AxesPositions");
                }
            }
        }

        /// <summary>
        /// Method to refresh the axis position view.
        /// </summary>
        private void RefreshAxesPositionsView()
        {
            // GetDefaultView returns the view WPF keeps for this collection instance, so the sort
            // applies to every binding that uses the collection directly.
            AxesPositionsView = CollectionViewSource.GetDefaultView(AxesPositions);
            // The sort path is "Target.Name", so each item's Target must expose a Name property
            // for the sort to order it.
            AxesPositionsView.SortDescriptions.Add(new SortDescription("Target.Name", System.ComponentModel.ListSortDirection.Ascending));
            AxesPositionsView.Refresh();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            // The subscriber check runs inside the dispatched delegate, so it sees the handlers
            // attached at the moment the delegate runs.
            SyreLio.Core.Base.Threading.DispatchService.Invoke(() =>
            {
                if (PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            } );
        }
    }

    /* AxesPositionsView object */
    public class AxisPosition : INotifyPropertyChanged
    {
        #region Data Members

        private ITargetModel target;
        private double position;
        private bool hasPos;

        #endregion


        #region Properties

        public ITargetModel Target
        {
            get
            {
                return target;
            }
            set
            {
                if (target != value)
                {
                    target = value;
                    OnPropertyChanged("Target");
                }
            }
        }

        public double Position
        {
            get
            {
                return position;
            }
            set
            {
                if (position != value)
                {
                    position = value;
                    // Announces PositionFormat rather than Position, so bindings to the formatted
                    // text refresh; a binding to Position itself gets no notification from this
                    // setter.
                    OnPropertyChanged("PositionFormat");
                }
            }
        }

        public bool HasPos
        {
            get
            {
                return hasPos;
            }
            set
            {
                if( hasPos != value)
                {
                    hasPos = value;
                    // Flipping HasPos switches the displayed text between the unknown marker and
                    // the number, so the same derived property is announced.
                    OnPropertyChanged("PositionFormat");
                }
            }
        }

        public string PositionFormat
        {
            get
            {
                // Without a known position the resource text for an unknown value is shown;
                // otherwise the value is rounded to four decimals and formatted with the current
                // culture, e.g. 12.345678 becomes "12.3457".
                if (!HasPos)
                    return Properties.Resources.UnknownPosVal;
                else
                    return Math.Round(Position,4).ToString();
            }
        }

        #endregion


        #region PropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            // Invoking On Ui thread
            SyreLio.Core.Base.Threading.DispatchService.Invoke(() =>
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            });
        }

        #endregion
    }

}
