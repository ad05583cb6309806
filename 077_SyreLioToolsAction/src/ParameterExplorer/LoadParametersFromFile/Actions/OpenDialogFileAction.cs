/*
 * A WPF trigger action that, when fired, shows a Windows Forms open-file dialog and writes the
 * chosen file's path back into FilePath, so a bound property receives the selection. Before the
 * dialog opens, the starting folder is worked out from the current FilePath. A directory is used
 * as it is, a file gives its containing folder, and any failure leaves the dialog at its default
 * location. Title and Filter are passed straight to the dialog, and only one file can be picked.
 */
using System.Windows;
using System.Windows.Interactivity;
using System.IO;
using System.Windows.Forms;

namespace SyreLio.Tools.Action.ParameterExplorer.LoadParametersFromFile.Actions
{
    public class OpenDialogFileAction : TriggerAction<UIElement>
    {
        /// <summary>
        /// FilePath is both the input that picks the starting folder and the output that receives
        /// the chosen file; its empty default makes Invoke skip the folder lookup.
        /// </summary>
        public static readonly DependencyProperty FilePathProperty = DependencyProperty.Register("FilePath", typeof(string), typeof(OpenDialogFileAction), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(OpenDialogFileAction), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty FilterProperty = DependencyProperty.Register("Filter", typeof(string), typeof(OpenDialogFileAction), new UIPropertyMetadata(string.Empty));
        public static readonly DependencyProperty InitialDirectoryProperty = DependencyProperty.Register("InitialDirectory", typeof(string), typeof(OpenDialogFileAction), new UIPropertyMetadata());

        public string FilePath
        {
            get => (string)GetValue(FilePathProperty);
            set => SetValue(FilePathProperty, value);
        }

        public string Title
        { 
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }
        
        public string Filter
        { 
            get => (string)GetValue(FilterProperty);
            set => SetValue(FilterProperty, value);
        }
        
        public string InitialDirectory
        { 
            get => (string)GetValue(InitialDirectoryProperty);
            set => SetValue(InitialDirectoryProperty, value);
        }

        protected override void Invoke(object parameter)
        {
            string initialDirectory = null;
            if (!string.IsNullOrEmpty(FilePath))
            {
                // File.GetAttributes throws when the path does not exist or is malformed, and the
                // catch turns any such failure into a null starting folder.
                try
                {
                    if (File.GetAttributes(FilePath).HasFlag(FileAttributes.Directory))
                    {
                        initialDirectory = FilePath;
                    }
                    else
                    {
                        // For a file path such as "C:\data\p.xml" the dialog starts in "C:\data".
                        initialDirectory = Path.GetDirectoryName(FilePath);
                    }
                }
                catch
                {
                    initialDirectory = null;
                }
            }
            // A null InitialDirectory lets the dialog choose its own starting folder.
            OpenFileDialog diloag = new OpenFileDialog
            {
                Title = Title,
                Filter = Filter,
                Multiselect = false,
                InitialDirectory = initialDirectory
            };
            DialogResult result = diloag.ShowDialog();
            // Cancel, an empty name or a file that no longer exists leaves FilePath unchanged, so
            // bindings see no change.
            if (result == DialogResult.OK)
            {
                var filename = diloag.FileName;
                if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
                {
                    FilePath = filename;
                }
            }
        }
    }
}
