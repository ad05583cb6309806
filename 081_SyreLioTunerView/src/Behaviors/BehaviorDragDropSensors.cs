/*
 * Lets the user drag sensors between two trees of a feedback page. A sensor dropped on a free
 * socket is added or moved there, and a socketed sensor dropped back on the sensor tree is
 * deleted. Handlers are hooked onto the page's sensorTree and socketsTree when the page loads and
 * removed when it unloads. A left press on either tree records the start point and the pressed
 * item. A mouse move past the system drag distance then starts a drag that carries the tree's
 * selected sensor. The DragOver and Drop handlers on the target tree choose the allowed effect and
 * call the view model, and every handler does nothing while ViewModel is unset.
 */
using SyreLio.Core.PropertyGrid;
using SyreLio.Tuner.Model.Feedback;
using SyreLio.Tuner.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace SyreLio.Tuner.View.Behaviors
{
    public class BehaviorDragDropSensors : Behavior<FeedbackPageControl>
    {
        /// <summary>
        /// Until this is set, every mouse and drag handler below returns at once.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(FeedbackPageVM), typeof(BehaviorDragDropSensors), new UIPropertyMetadata(null));

        public FeedbackPageVM ViewModel
        {
            get { return (FeedbackPageVM)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        /// <summary>
        /// Window-relative point of the last left press on either tree. Tree_MouseMove measures the
        /// drag distance from it, and it is reset to (0,0) after a socket drop.
        /// </summary>
        private Point _dragAndDropStartPosition;
        /// <summary>
        /// Tree item under the last left press, or null when the press hit no item. A drag only
        /// starts while it is non-null, and it is the drag source passed to DoDragDrop.
        /// </summary>
        TreeViewItem sensorItemSelection;

        protected override void OnAttached()
        {
            AssociatedObject.Loaded += AssociatedObject_Loaded;
            AssociatedObject.Unloaded += AssociatedObject_Unloaded;
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            AssociatedObject.Unloaded -= AssociatedObject_Unloaded;
            base.OnDetaching();
        }

        /// <summary>
        /// Subscribing here and unsubscribing in AssociatedObject_Unloaded keeps the pairs
        /// balanced, so a page that is loaded again after unloading gets each handler once.
        /// </summary>
        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            if (AssociatedObject == null)
            {
                return;
            }

            // The sockets tree is both a drop target (add or move) and a drag source, so a sensor
            // already on a socket can be dragged elsewhere.
            AssociatedObject.socketsTree.Drop += socketsTree_Drop;
            AssociatedObject.socketsTree.DragOver += socketsTree_DragOver;

            AssociatedObject.sensorTree.PreviewMouseLeftButtonDown += Tree_PreviewMouseLeftButtonDown;
            AssociatedObject.sensorTree.MouseMove += Tree_MouseMove;

            AssociatedObject.socketsTree.PreviewMouseLeftButtonDown += Tree_PreviewMouseLeftButtonDown;
            AssociatedObject.socketsTree.MouseMove += Tree_MouseMove;

            // The sensor tree is also a drop target: dropping a socketed sensor here deletes it.
            AssociatedObject.sensorTree.DragOver += sensorTree_DragOver;
            AssociatedObject.sensorTree.Drop += sensorTree_Drop;
        }

        private void AssociatedObject_Unloaded(object sender, RoutedEventArgs e)
        {
            if (AssociatedObject == null)
            {
                return;
            }

            AssociatedObject.socketsTree.Drop -= socketsTree_Drop;
            AssociatedObject.socketsTree.DragOver -= socketsTree_DragOver;

            AssociatedObject.sensorTree.PreviewMouseLeftButtonDown -= Tree_PreviewMouseLeftButtonDown;
            AssociatedObject.sensorTree.MouseMove -= Tree_MouseMove;

            AssociatedObject.socketsTree.PreviewMouseLeftButtonDown -= Tree_PreviewMouseLeftButtonDown;
            AssociatedObject.socketsTree.MouseMove -= Tree_MouseMove;

            AssociatedObject.sensorTree.DragOver -= sensorTree_DragOver;
            AssociatedObject.sensorTree.Drop -= sensorTree_Drop;
        }

        /// <summary>
        /// Deletes the dropped sensor only when it currently sits on a socket, so a sensor dragged
        /// within the sensor tree (no socket) is ignored. The item under the drop point isn't
        /// examined here.
        /// </summary>
        void sensorTree_Drop(object sender, DragEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            var sensorModel = e.Data.GetData(typeof(SensorBaseModel)) as SensorBaseModel;
            if (sensorModel == null || sensorModel.Socket == null)
            {
                return;
            }
            ViewModel.DeleteSensor(sensorModel);
        }

        void sensorTree_DragOver(object sender, DragEventArgs e)
        {

            if (ViewModel == null)
            {
                return;
            }

            // Walks up from the element under the pointer to its enclosing tree item. Outside any
            // item the effect is left as it was.
            var treeViewItem = FindVisualParent<TreeViewItem>((UIElement)e.OriginalSource);
            if (treeViewItem == null)
            {
                return;
            }

            // The item header is either a sensor model itself or a property-grid view model
            // wrapping one, and both forms count as a valid target.
            var ok = treeViewItem.Header as SensorBaseModel;

            if (treeViewItem.Header is PropertyGridVM)
            {
                ok = ((PropertyGridVM)treeViewItem.Header).Model as SensorBaseModel;
            }

            var sensorModel = e.Data.GetData(typeof(SensorBaseModel)) as SensorBaseModel;
            // Copy is offered only over a sensor item and only for a sensor that has a socket,
            // that is, one dragged out of the sockets tree.
            if (ok == null || sensorModel == null || sensorModel.Socket == null)
            {
                e.Effects = DragDropEffects.None;
                return;
            }

            e.Effects = DragDropEffects.Copy;
        }

        void socketsTree_DragOver(object sender, DragEventArgs e)
        {

            if (ViewModel == null)
            {
                return;
            }

            var treeViewItem = FindVisualParent<TreeViewItem>((UIElement)e.OriginalSource);
            if (treeViewItem == null)
            {
                return;
            }

            var socket = treeViewItem.Header as Socket;
            var sensorModel = e.Data.GetData(typeof(SensorBaseModel)) as SensorBaseModel;
            // Rejects non-socket items, the socket the sensor already sits on, and any socket
            // already holding a sensor. For example, dragging a sensor from socket A over socket
            // A, or over socket B whose Sensor is set, gives None.
            if (socket == null || sensorModel == null || sensorModel.Socket == socket || socket.Sensor != null)
            {
                e.Effects = DragDropEffects.None;
                return;
            }

            e.Effects = DragDropEffects.Copy;
        }

        void socketsTree_Drop(object sender, DragEventArgs e)
        {

            if (ViewModel == null)
            {
                return;
            }
            // Dropping outside any item clears the drag state without touching the model.
            var treeViewItem = FindVisualParent<TreeViewItem>((UIElement)e.OriginalSource);
            if (treeViewItem == null)
            {
                sensorItemSelection = null;
                _dragAndDropStartPosition = new Point();

                return;
            }


            var socket = treeViewItem.Header as Socket;
            var sensorModel = e.Data.GetData(typeof(SensorBaseModel)) as SensorBaseModel;


            if (socket == null || sensorModel == null)
            {
                return;
            }

            // No socket means the sensor came from the sensor tree and is added. Otherwise it is
            // moved from its current socket to the target.
            if (sensorModel.Socket == null)
            {
                ViewModel.AddSensor(sensorModel, socket);
            }
            else
            {
                ViewModel.MoveSensorToSocket(sensorModel, socket);
            }
            sensorItemSelection = null;
            _dragAndDropStartPosition = new Point();
        }

        void Tree_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            //get the item clicked on mouse down
            sensorItemSelection = null;
            // GetPosition(null) measures against the window, so this point is comparable with the
            // ones read in Tree_MouseMove whichever tree raised the event.
            _dragAndDropStartPosition = e.GetPosition(null);
            sensorItemSelection = FindVisualParent<TreeViewItem>(e.OriginalSource as DependencyObject);
        }

        void Tree_MouseMove(object sender, MouseEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            var tree = sender as TreeView;
            //make sure the left button is still pressed
            if (e.LeftButton == MouseButtonState.Pressed && tree != null
                && sensorItemSelection != null)
            {
                Point position = e.GetPosition(null);
                // A drag starts only after moving beyond the system minimum on either axis. With a
                // horizontal minimum of 4, a press at (100,50) and a move to (105,50) give 5 > 4
                // and start it, while (103,50) does not.
                if (Math.Abs(position.X - _dragAndDropStartPosition.X) > SystemParameters.MinimumHorizontalDragDistance
                    || Math.Abs(position.Y - _dragAndDropStartPosition.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    if (tree != null && e.LeftButton == MouseButtonState.Pressed)
                    {
                        //get the item that is being dragged
                        SensorBaseModel draggedSensor = null;
                        // The dragged sensor is taken from the tree's SelectedItem, not from
                        // sensorItemSelection, and may be wrapped in a property-grid view model.
                        if (tree.SelectedItem is SensorBaseModel)
                        {
                            draggedSensor = tree.SelectedItem as SensorBaseModel;
                        }

                        if (tree.SelectedItem is PropertyGridVM)
                        {
                            draggedSensor = ((PropertyGridVM)tree.SelectedItem).Model as SensorBaseModel;
                        }
                        if (draggedSensor != null)
                        {
                            DataObject dataObject = new DataObject(typeof(SensorBaseModel), draggedSensor);
                            // DoDragDrop runs the whole drag and returns only after the drop or
                            // cancel. The data is keyed by the SensorBaseModel type, which is how
                            // each DragOver and Drop handler reads it back.
                            DragDrop.DoDragDrop(sensorItemSelection, dataObject, DragDropEffects.Copy);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the start object itself when it is already a T, otherwise the nearest visual
        /// ancestor of type T. Returns null when the walk passes the root or the start is null.
        /// </summary>
        public static T FindVisualParent<T>(DependencyObject dependencyObject) where T : UIElement
        {
            var parent = dependencyObject;
            while (parent != null)
            {
                var correctlyTyped = parent as T;
                if (correctlyTyped != null)
                {
                    return correctlyTyped;
                }

                parent = VisualTreeHelper.GetParent(parent);
            }

            return null;
        }
    }
}
