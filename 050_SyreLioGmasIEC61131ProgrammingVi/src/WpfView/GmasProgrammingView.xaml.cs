/*
 * Hosts an IEC 61131 programming tool as a WPF user control. The constructor makes a
 * GmasProgrammingViewModel the DataContext, then builds a program editor, a function block item
 * view and an output panel and places them in the tool container. The view model is the shared
 * state: ToolModel, ViewModel and TreeModels all read or write it through DataContext, and its
 * model-changed event pushes the current programming model into the editor. Output events flow
 * from the output panel to the editor. ImageCustom loads a PNG from this assembly's resources
 * whenever its ImageName dependency property is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using SyreLio.Core.Model;
using SyreLio.Core.UI.Tree;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.View.Output;
using SyreLio.GmasIEC61131Programming.ViewModel;
using SyreLio.View.Tools;
using SyreLio.Tools.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SyreLio.Resources;

namespace SyreLio.GmasIEC61131Programming.View.WpfView
{
    /// <summary>
    /// View Of ProgrammingModel
    /// </summary>
    public partial class GmasProgrammingView : UserControl, IToolView, IHelpService, IToolViewWithTreeModels
    {

        public GmasProgrammingView()
        {
            RefMe.CallRefMe();

            // Runs before InitializeTools so that markup-defined elements such as ToolContainer
            // exist when the tools are laid out.
            InitializeComponent();

            InitializeTools();
        }


        #region Tools

        private ProgramsEditorControl programEditor;
        public FBItemView FBItemView { get; protected set; }
        public OutputControl OutputControl { get; protected set; }

        private void InitializeTools()
        {
            GmasProgrammingViewModel viewModel = new GmasProgrammingViewModel();
            // Subscribing here means any later change of the programming model reaches the editor.
            viewModel.OnProgrammingModelChanged += viewModel_OnProgrammingModelChanged;
            DataContext = viewModel;

            OutputControl = new OutputControl {Dock = System.Windows.Forms.DockStyle.Fill};
            programEditor = new ProgramsEditorControl();
            // The editor has to be created before this line, because its handler is attached to
            // the output panel's event.
            OutputControl.OutputEvent += programEditor.OnOutputEvent;

            // This relies on DataContext having been set above; ViewModel reads DataContext, so
            // moving this before that assignment would dereference null.
            FBItemView = new FBItemView
            {
                DataContext = ViewModel.FBItemViewModel,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };

            //Note: Output and program editor interchange places.
            ToolContainer.ApplyLayout(SyreLio.Core.UI.ToolContainer.ToolLayout.Center, programEditor, FBItemView, OutputControl, null);
        }

        /// <summary>
        /// Keeps the editor's model in step with the view model after each change.
        /// </summary>
        private void viewModel_OnProgrammingModelChanged(object sender, EventArgs e)
        {
            programEditor.ProgrammingModel = ViewModel.ProgrammingModel;
        }

        #endregion

        #region Implementation of IToolView

        public IToolModel ToolModel
        {
            get
            {
                // Yields null when DataContext holds something other than a
                // GmasProgrammingViewModel.
                if (ViewModel == null) return null;
                return ViewModel.ProgrammingModel;
            }
            set
            {
                if (ViewModel == null) return;
                // A value that is not a ProgrammingModel becomes null and clears the model in both
                // the view model and the output panel.
                var programmingModel = value as ProgrammingModel;
                ViewModel.ProgrammingModel = programmingModel;
                // The output panel gets its model only through this setter, not through the
                // model-changed event.
                OutputControl.ProgrammingModel = programmingModel;
            }
        }

        #endregion

        #region ViewModel

        public GmasProgrammingViewModel ViewModel
        {
            // Setting this replaces the DataContext, so the other properties read from the new
            // view model.
            get { return DataContext as GmasProgrammingViewModel; }
            set { DataContext = value; }
        }

        #endregion
        
        /// <summary>
        /// Implementation of IToolViewWithTreeModels
        /// </summary>
        public IList<ITreeModel> TreeModels
        {
            get
            {
                // The getter returns null and the setter does nothing when DataContext is not the
                // expected view model.
                if (DataContext is GmasProgrammingViewModel)
                    return (DataContext as GmasProgrammingViewModel).TreeModels;
                else
                    return null;
            }
            set
            {
                if (DataContext is GmasProgrammingViewModel)
                    (DataContext as GmasProgrammingViewModel).TreeModels = value;
            }
        }

        /// <summary>
        /// IHelpService.HelpKey
        /// </summary>
        public string HelpKey
        {
            get
            {
                // The key is built from a fixed name, so it is the same for every instance of this
                // view.
                return ProgrammingModel.PrintHelpKeyForIEC("MOTION_DESIGN_ENVIRONMENT");
            }
        }
    }

    /// <summary>
    /// Custom Image for SSts
    /// </summary>
    public class ImageCustom : Image
    {
        public String ImageName
        {
            get { return (String) GetValue (ImageNameProperty); }
            set { SetValue (ImageNameProperty, value); }
        }

        /// <summary>
        /// Defaults to null; each new value triggers OnImageNameChanged.
        /// </summary>
        public static readonly DependencyProperty ImageNameProperty =
            DependencyProperty.Register ("ImageName", typeof (String), typeof (ImageCustom)
            , new PropertyMetadata (null, OnImageNameChanged));

        private static void OnImageNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ImageCustom img = d as ImageCustom;

            // For example, an ImageName of Play gives
            // /SyreLio.GmasIEC61131Programming.View;component/Resources/Play.png, a pack path into
            // this assembly's Resources folder.
            String resName = String.Format ("/SyreLio.GmasIEC61131Programming.View;component/Resources/{0}.png", e.NewValue.ToString ()); 
            Uri ur = new Uri (resName, UriKind.RelativeOrAbsolute);
            BitmapImage bm = new BitmapImage ();
            // BeginInit and EndInit bracket the setup so the bitmap is loaded from UriSource only
            // once it has been set.
            bm.BeginInit ();
            bm.UriSource = ur;
            bm.EndInit ();

            img.SourceUpdated += image_SourceUpdated;
            DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty (Image.SourceProperty, typeof(ImageCustom));
            dpd.AddValueChanged (img, image_SourceUpdated2);
            // Assigning Source displays the loaded bitmap in this image.
            img.Source = bm;
        }

        protected override void OnPropertyChanged (DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged (e);
        }

        protected override System.Windows.Size MeasureOverride(System.Windows.Size constraint)
        {
            return base.MeasureOverride (constraint);
        }


        private static void image_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
        }

        private static void image_SourceUpdated2(object sender, EventArgs e)
        {
        }
    }
}
