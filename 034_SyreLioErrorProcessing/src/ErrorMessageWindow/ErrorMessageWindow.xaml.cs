using System.Windows;
using System.Windows.Controls;
using System;

namespace SyreLio.ErrorProcessing.ErrorMessageWindow
{
    /// <summary>
    /// Interaction logic for ErrorMessageWindow.xaml
    /// </summary>
    public partial class ErrorMessageWindow : Window
    {
        #region Properties

        private const int WINDOW_BORDER_HEIGHT = 38;

        private InternalErrorMessage _errorMessage;
        public InternalErrorMessage ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                _errorMessage = value;
                // Clears any earlier reset choice so a reused message starts unset. A null message
                // throws here.
                _errorMessage.ResetButtonPressed = false;
            }
        }
        
        #endregion

        #region constructor

        public ErrorMessageWindow(InternalErrorMessage Message)
        {
            this.InitializeComponent();
            ErrorMessage = Message;
            this.DataContext = ErrorMessage;
        }
        #endregion

        #region Handlers & Methods
        /// <summary>
        /// Change the size of the window to its content after the expander has expanded or collapsed.
        /// </summary>
        private void expander_Expanded(object sender, RoutedEventArgs e)
        {
            // Keep the size of the window width but change the height to the content.
            this.SizeToContent = SizeToContent.Height;
        }
        
        /// <summary>
        /// handler is called when the window size is changed by some means.
        /// In this case we update the grid to not allow size between the header and the details.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Update the row sizes.
            if (IsLoaded)
            {
                // Once loaded, the header and details rows get fixed pixel heights so they stop
                // sizing to content. The 5 adds the header's top margin.
                grid.RowDefinitions[1].Height = new GridLength(details.ActualHeight + details.Margin.Top + details.Margin.Bottom);
                grid.RowDefinitions[0].Height = new GridLength(this.header.ActualHeight + 5);
            }
            if (!e.WidthChanged)
            {
                // On a height-only change the details row is frozen at its current size, so only
                // the MaxHeight set below limits it.
                grid.RowDefinitions[1].Height = new GridLength(grid.RowDefinitions[1].ActualHeight);

                // Calculate the amount that the detail area can grow by measuring all the other rows.
                var headerHeight = grid.RowDefinitions[Grid.GetRow(this.header)].ActualHeight;
                var splitterHeight = grid.RowDefinitions[Grid.GetRow(this.splitter)].ActualHeight;
                var expanderRowIndex = Grid.GetRow(this.expander);
                var detailsRowIndex = Grid.GetRow(this.details);
                // Space left for details is the window height minus the 38-pixel border allowance,
                // the header, the splitter and the expander row's minimum. A 300 window with a 40
                // header and a 3 splitter leaves 219 before that minimum.
                var maxDetailHeight = this.ActualHeight - WINDOW_BORDER_HEIGHT - headerHeight - splitterHeight - grid.RowDefinitions[expanderRowIndex].MinHeight;
                
                if (maxDetailHeight < 0)
                    return; //Window size is too small to fit other content so lets not bother with this bit of sanity checking.

                // Set the new max height.
                grid.RowDefinitions[detailsRowIndex].MaxHeight = maxDetailHeight;
            }
        }

        /// <summary>
        /// handler is called when the splitter gets the focus. The splitter gets it automatically when the window resizes and it will interupt the resizing if allowed to do so.
        /// In order ot prevent this we set the resize mode to none when the splitter gets focus.
        /// </summary>
        private void splitter_GotFocus(object sender, RoutedEventArgs e)
        {
            // Prevent us from auto-resizing when the splitter happens to gain focus when the window resizes
            this.SizeToContent = SizeToContent.Manual;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            ErrorMessage.IsClose = true;
            this.Close();
        }

        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            // Set before Close so the flag is already recorded when the closing handlers run.
            ErrorMessage.ResetButtonPressed = true;
            e.Handled = true;
            ErrorMessage.IsClose = true;
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            closeBtn.Focus();
        }

        private void OK_Button_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = false;
            ErrorMessage.IsClose = true;
            this.Close();
            ErrorMessage.IsOkCancelMessage = false;
        }

        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            // Only Cancel sets IsError. OK leaves it unchanged, which is how the two differ on the
            // message.
            ErrorMessage.IsError = true;
            ErrorMessage.IsClose = true;
            this.Close();
            ErrorMessage.IsOkCancelMessage = false;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Runs on every close, including the title-bar button, so IsClose and the cleared
            // OK/Cancel flag hold however the window was shut.
            ErrorMessage.IsClose = true;
            ErrorMessage.IsOkCancelMessage = false;
        }
        #endregion
   }
}
