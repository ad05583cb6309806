/*
 * Hosts a single-axis motion tool in a WPF control whose DataContext is a
 * SingleAxisMotionViewModel holding the tool model. Assigning ToolModel moves the VisibleChanged
 * subscription from the old model to the new one and marks the model as new. The first time that
 * model reports itself visible, the control raises its bubbling VisibleChanged routed event once.
 * HelpKey reads straight through to the current tool model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SyreLio.Core.Model;
using SyreLio.Tools.Model;
using SyreLio.View.Model.Drive;

namespace SyreLio.View.Tools.Drive
{
    /// <summary>
    ///     Interaction logic for SingleAxisMotionView.xaml
    /// </summary>
    public partial class SingleAxisMotionView : UserControl, IToolView, IHelpService
    {
        private bool _newToolModel;

        public SingleAxisMotionView()
        {
            InitializeComponent();
            // The right side goes through the ToolModel getter before DataContext is replaced, so
            // it carries over any model from an earlier view model, or null. It sets the view
            // model directly, bypassing this control's setter, so no VisibleChanged handler is
            // attached here.
            DataContext = new SingleAxisMotionViewModel {ToolModel = ToolModel};
            // WPF formats bound values as en-US unless Language is set, so this makes formatting
            // follow the current culture.
            Language = System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
        }

        private void ToolModel_VisibleChanged(object sender, EventArgs e)
        {
            // Only the first visible report after a new model is assigned raises the event; later
            // toggles are ignored until ToolModel changes again.
            if (ToolModel.Visible && _newToolModel)
            {
                RaiseVisibleChanged();
                _newToolModel = false;
            }
        }

        #region IToolView Members

        public IToolModel ToolModel
        {
            get
            {
                // A DataContext that is not a SingleAxisMotionViewModel makes the as cast yield
                // null, and this line then throws.
                if (DataContext != null) return (DataContext as SingleAxisMotionViewModel).ToolModel;
                return null;
            }
            set
            {
                if (DataContext != null && (DataContext as SingleAxisMotionViewModel).ToolModel != value)
                {
                    if ((DataContext as SingleAxisMotionViewModel).ToolModel != null)
                        (DataContext as SingleAxisMotionViewModel).ToolModel.VisibleChanged -=
                            ToolModel_VisibleChanged;
                    // Set even when value is null, but only the handler attached below ever clears
                    // it.
                    _newToolModel = true;
                    (DataContext as SingleAxisMotionViewModel).ToolModel = value;
                    if (value != null)
                        (DataContext as SingleAxisMotionViewModel).ToolModel.VisibleChanged += ToolModel_VisibleChanged;
                }
            }
        }

        public event RoutedEventHandler VisibleChanged
        {
            add { AddHandler(VisibleChangedEvent, value); }
            remove { RemoveHandler(VisibleChangedEvent, value); }
        }

        /// <summary>
        /// Bubbles, so any ancestor of this control can react when the tool first becomes visible.
        /// </summary>
        public static readonly RoutedEvent VisibleChangedEvent =
            EventManager.RegisterRoutedEvent("VisibleChanged", RoutingStrategy.Bubble,
                typeof (RoutedEventHandler), typeof (SingleAxisMotionView));

        private void RaiseVisibleChanged()
        {
            var newEventArgs = new RoutedEventArgs(VisibleChangedEvent);
            RaiseEvent(newEventArgs);
        }

        #endregion

        #region IHelpService Members

        public string HelpKey
        {
            // ToolModel must be non-null, or this throws.
            get { return ToolModel.HelpKey; }
        }

        #endregion
    }
}
