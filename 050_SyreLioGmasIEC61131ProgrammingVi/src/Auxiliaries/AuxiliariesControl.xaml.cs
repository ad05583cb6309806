/*
 * Hosts three WinForms panels (dictionary, properties and objects depositary) inside WPF host
 * elements and keeps them in step with the AuxiliariesViewModel found in DataContext. The
 * dictionary and depositary can only be built once that view model exists, so they are created in
 * the constructor when DataContext is already set, and again on every DataContext change. The same
 * handler registers for programming model weak events, layout changes and selection changes.
 * SetLayout combines the view model's layout flags with the selected component's flags to size two
 * grid rows. ComponentChangedBehavior, attached to the control, follows the selected component,
 * its selected graphic and that graphic's properties, and loads them into the control's panels
 * after closing the previous project in each.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using SyreLio.GmasIEC61131Programming.ViewModel;
using SyreLio.GmasIEC61131Programming.ViewModel.Commands;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Model.Events;

using SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools;
using System.Windows.Interactivity;
using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.Helper.Tools;


namespace SyreLio.GmasIEC61131Programming.View.Auxiliaries
{
    public partial class AuxiliariesControl : System.Windows.Controls.UserControl, System.Windows.IWeakEventListener
    {
        #region ctor
       
        /// <summary>
        /// Properties is created in every case, while Dictionary and Depositary are left null until
        /// a view model is available, because both are constructed from it.
        /// </summary>
        public AuxiliariesControl()
        {
            InitializeComponent();

            // If the view is loaded using the ContentControl DataContext is not yet set. 
            // So we have to check here but wait until the DataContext is set.
            if (ViewModel != null)
            {
                InitDictionary();
                InitDepositary();
            }
            // Subscribed after the initial check, so a DataContext assigned later still creates
            // the panels and wires the view model events.
            DataContextChanged += AuxiliariesControl_DataContextChanged;



            // Create properties control it has form class as it's base witch causes problems when added to frame work element.
            // so use XAML for creating FrameworkElement AND add this WinForm class to it's property

            Properties = new PropertiesControl();
            propertiesHost.Child = Properties;
            // Edits made in the properties panel are written back to the selected graphic of the
            // selected component by Properties_Modified.
            Properties.Modified += Properties_Modified;
        }
        #endregion
        #region properties

        /// <summary>
        /// Null until a view model is available, and replaced by a new instance on each call to
        /// InitDictionary.
        /// </summary>
        public DictionaryControl Dictionary
        {
            get;
            set;
        }

        public PropertiesControl Properties 
        {
            get;
            set;
        }
        /// <summary>
        /// Null until a view model is available, and replaced by a new instance on each call to
        /// InitDepositary.
        /// </summary>
        public ObjectsDepositaryControl Depositary
        {
            get;
            set;
        }
       /// <summary>
       /// Read from DataContext on every access, so it is null whenever DataContext is missing or
       /// of another type; the DataContextChanged handler checks for that before using it.
       /// </summary>
       private AuxiliariesViewModel ViewModel
        {
            get
            {
                return DataContext as AuxiliariesViewModel;
            }
        }
        #endregion

        #region IWeakEventListener Members

        /// <summary>
        /// Proxy  to dynamically typed perator ReceiveWeakEvent
        /// </summary>
        /// <param name="managerType"></param>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Returns true on every path, which tells the weak event manager the event was
            // handled, even when the arguments are not ProgrammingEventArgs or carry no
            // parameters.
            object[] parameters = null;
            ProgrammingEventArgs pe = e as ProgrammingEventArgs;
            if (pe != null)
            {
                parameters = pe.Parameters;
            }

            if (parameters == null)
            {
                return true;
            }

            // The first parameter holds the event type; every type other than SendToSpylist is
            // ignored.
            switch ((ProgrammingModelEventType)parameters[0])
            {
                
                case ProgrammingModelEventType.SendToSpylist:
                    OnProgrammingModelEventSendToSpylist(parameters);
                    break;
               
            }
            return true;
        }

        #endregion

        #region Private Methods


        /// <summary>
        /// Init Objects Depositary with view model
        /// </summary>
        private void InitDepositary()
        {
            // Each call replaces the hosted depositary with a new one built on the current view
            // model.
            Depositary = new ObjectsDepositaryControl(ViewModel);
            depositaryHost.Child = Depositary;


            // CreateWin32 is only called when the new depositary has a spylist.
            if (Depositary.Spylist != null)
                Depositary.Spylist.CreateWin32();
        }
        /// <summary>
        /// Init Dictionary with view model
        /// </summary>
        private void InitDictionary()
        {
            // The dictionary is built from the view model's ProgrammingModel rather than from the
            // view model itself.
            Dictionary = new DictionaryControl(ViewModel.ProgrammingModel);
            varHost.Child = Dictionary;
        }


        /// <summary>
        /// Runs on every DataContext change and returns early when the new value is not an
        /// AuxiliariesViewModel. Otherwise it rebuilds the dictionary and depositary, registers for
        /// model events, subscribes to layout and selection changes and applies the current layout.
        /// </summary>
        private void AuxiliariesControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }
            InitDictionary();
            InitDepositary();

            if (ViewModel.ProgrammingModel != null)
            {
                // Registered through the weak event manager so the programming model does not hold
                // a strong reference to this control; events arrive in ReceiveWeakEvent.
                WeakEventManagerBase<ProgrammingWeakEventManager, ProgrammingModel>.AddListener(ViewModel.ProgrammingModel, this);
            }
            
            // When the view model switches to another programming model, the listener is
            // registered on the new one.
            ViewModel.ProgrammingModelChanged += ViewModel_ProgrammingModelChanged;


            ViewModel.LayoutTypeChanged += ViewModel_LayoutTypeChanged;
            ViewModel.Selection.SelectedComponentChanged += Selection_SelectedComponentChanged;
            SetLayout();
        }

        private void Selection_SelectedComponentChanged(object sender, EventArgs e)
        {
             SetLayout();
        }

        private void ViewModel_LayoutTypeChanged(object sender, EventArgs e)
        {
            SetLayout();
        }

        /// <summary>
        /// Both rows start at equal star height with the splitter visible, then any section missing
        /// from the combined flags is collapsed to zero height together with the splitter. For
        /// example, with only ShowSecond set the first row becomes 0, the second row takes all the
        /// space and the splitter is hidden.
        /// </summary>
        private void SetLayout()
        {
            // With no selected component the component layout is None, so the combined layout is
            // None and both rows are collapsed.
            AuxiliariesLayoutType componentLayout = 
                ViewModel.Selection.SelectedComponent == null ? 
                AuxiliariesLayoutType.None :
                ViewModel.Selection.SelectedComponent.LayoutType;

            // A section is shown only if both the view model layout and the selected component
            // enable it. For example, ShowFirst|ShowSecond combined with ShowFirst leaves only
            // ShowFirst.
            var layout = ViewModel.LayoutType & componentLayout;

            // The heights and splitter are reset first because an earlier call may have collapsed
            // them.
            firstRow.Height  = new GridLength(1, GridUnitType.Star);
            secondRow.Height = new GridLength(1, GridUnitType.Star);
            spliter.Visibility = Visibility.Visible;

          
            if ((layout & AuxiliariesLayoutType.ShowFirst  )  == 0)
            {
                firstRow.Height = new GridLength(0);
                spliter.Visibility = Visibility.Collapsed;
            }

            if ((layout & AuxiliariesLayoutType.ShowSecond  )  == 0)
            {
                secondRow.Height = new GridLength(0);
                spliter.Visibility = Visibility.Collapsed;
            }
        }


        private void ViewModel_ProgrammingModelChanged(object sender, EventArgs e)
        {
            WeakEventManagerBase<ProgrammingWeakEventManager, ProgrammingModel>.AddListener(ViewModel.ProgrammingModel, this);
        }

        private void Properties_Modified(object sender, EventArgs e)
        {
            ViewModel.Selection.SelectedComponent.SelectedGraphic.Properties = Properties.GetProperties();
        }



        #endregion

        #region SendToSpylist
 
        /// <summary>
        /// The name is read from the event parameters; a null, empty or whitespace name is ignored.
        /// </summary>
        private void OnProgrammingModelEventSendToSpylist(object[] parameters)
        {
            String name = BaseCommandParameterConverter.GetString(parameters);
            if (String.IsNullOrWhiteSpace(name))
            {
                return;
            }
          
            // The spylist is selected in the depositary before the name is inserted into it.
            Depositary.SelectSpylist();
            Depositary.Spylist.InsertItem(name);
        }


        #endregion


        #region Auto Selection of tabs

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// When the properties tab is hidden while it is the selected tab, the first tab is
        /// selected instead so the tab control does not keep a hidden tab selected.
        /// </summary>
        private void propertiesTab_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!propertiesTab.IsVisible && tabs.SelectedItem == propertiesTab)
            {
                tabs.SelectedIndex = 0;
            }
        }

        #endregion
    }

    /// <summary>
    /// Selection of active component changed
    /// </summary>
    public class ComponentChangedBehavior : Behavior<AuxiliariesControl>
    {
        /// <summary>
        /// Dependency property backing ViewModel; OnViewModelChanged runs each time its value
        /// changes, including through a binding.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel",
                                        typeof (AuxiliariesViewModel),
                                        typeof (ComponentChangedBehavior),
                                        new PropertyMetadata(null, OnViewModelChanged));

        public AuxiliariesViewModel ViewModel
        {
            get { return (AuxiliariesViewModel) GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        /// <summary>
        /// Acts only when the new value is a view model with a Selection. It subscribes to
        /// component selection changes, loads the current component when one is selected, and
        /// subscribes to the selected graphic events.
        /// </summary>
        private static void OnViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            ComponentChangedBehavior behavior = d as ComponentChangedBehavior;
            if (behavior == null)
            {
                return;
            }

            AuxiliariesViewModel viewModel = args.NewValue as AuxiliariesViewModel;
            if (viewModel != null && viewModel.Selection != null)
            {
                viewModel.Selection.SelectedComponentChanged += behavior.OnSelectedComponentChanged;
                if (viewModel.Selection.SelectedComponent != null)
                {
                    behavior.SetSelectedComponent();
                }
                behavior.AddSelectedGraphicEvents();
            }
        }

        /// <summary>
        /// Subscribes to graphic selection changes of the current component and to property changes
        /// of its current graphic; nothing happens when no component is selected.
        /// </summary>
        private void AddSelectedGraphicEvents()
        {
            if (ViewModel.Selection.SelectedComponent != null)
            {
                ViewModel.Selection.SelectedComponent.SelectedGraphicChanged += OnSelectedGraphicChanged;
                AddGraphicPropertiesEvent();
            }
        }

        private void AddGraphicPropertiesEvent()
        {
            if (ViewModel.Selection.SelectedComponent != null && ViewModel.Selection.SelectedComponent.SelectedGraphic != null)
            {
                ViewModel.Selection.SelectedComponent.SelectedGraphic.PropertiesChanged += graphic_PropertiesChanged;
            }
        }

        /// <summary>
        /// Loads the new graphic's type and properties, then SetGraphicProperties selects the
        /// component's project and loads them again (clearing the panel when there is no graphic),
        /// and finally subscribes to property changes of the new graphic.
        /// </summary>
        private void OnSelectedGraphicChanged(object sender, EventArgs e)
        {
            var graphic = ViewModel.Selection.SelectedComponent == null ? null : ViewModel.Selection.SelectedComponent.SelectedGraphic;
            if (graphic != null)
            {
                AssociatedObject.Properties.SetGraphicProperties(graphic.Type, graphic.Properties);
            }
            SetGraphicProperties();
            AddGraphicPropertiesEvent();
        }

        /// <summary>
        /// With no selected graphic, the properties panel is cleared with null values.
        /// </summary>
        private void SetGraphicProperties()
        {
            if (ViewModel.Selection.SelectedComponent != null)
            {
                AssociatedObject.Properties.SelectProject(ViewModel.Selection.SelectedComponent.Project);
            }

            var graphic = ViewModel.Selection.SelectedComponent == null ? null : ViewModel.Selection.SelectedComponent.SelectedGraphic;
            if (graphic != null)
            {
                AssociatedObject.Properties.SetGraphicProperties(graphic.Type, graphic.Properties);
            }
            else
            {
                AssociatedObject.Properties.SetGraphicProperties(null, null);
            }
        }

        /// <summary>
        /// Reloads the properties panel from the currently selected graphic each time a subscribed
        /// graphic reports changed properties.
        /// </summary>
        private void graphic_PropertiesChanged(object sender, EventArgs e)
        {
            AssociatedObject.Properties.SetGraphicProperties(ViewModel.Selection.SelectedComponent.SelectedGraphic.Type, ViewModel.Selection.SelectedComponent.SelectedGraphic.Properties);
        }

        /// <summary>
        /// Graphic events are subscribed before the component is loaded into the panels.
        /// </summary>
        private void OnSelectedComponentChanged(object sender, EventArgs e)
        {
            AddSelectedGraphicEvents();
            SetSelectedComponent();
        }

        /// <summary>
        /// All panels are closed first, so when nothing is selected they stay closed. The
        /// properties panel is loaded only when the view model allows graphics, and gets empty
        /// strings when the component has no selected graphic. The depositary always receives the
        /// selected component.
        /// </summary>
        private void SetSelectedComponent()
        {
            CloseProject();

            if (ViewModel.Selection.SelectedComponent == null)
            {
                return;
            }

            if (ViewModel.AllowGraphic)
            {
                AssociatedObject.Properties.SelectProject(ViewModel.Selection.SelectedComponent.Project);
                var graphic = ViewModel.Selection.SelectedComponent.SelectedGraphic;
                if (graphic != null)
                {
                    AssociatedObject.Properties.SetGraphicProperties(graphic.Type, graphic.Properties);
                }
                else
                {
                    AssociatedObject.Properties.SetGraphicProperties(String.Empty, String.Empty);
                }
            }

            AssociatedObject.Depositary.SetComponent(ViewModel.Selection.SelectedComponent);

            // A ProgramModel is opened as a program. Other Program or Graphic components open
            // their whole project in the dictionary, and any remaining component types leave the
            // dictionary closed.
            if (ViewModel.Selection.SelectedComponent is ProgramModel)
            {
                AssociatedObject.Dictionary.SelectProgram(ViewModel.Selection.SelectedComponent as ProgramModel);
            }
            else if (ViewModel.Selection.SelectedComponent.ComponentType == ComponentType.Program || ViewModel.Selection.SelectedComponent.ComponentType == ComponentType.Graphic)
            {
                AssociatedObject.Dictionary.SelectProject(ViewModel.Selection.SelectedComponent.Project, false);
            }
        }

        /// <summary>
        /// Each panel is checked for null because Dictionary and Depositary are not created until a
        /// view model is available.
        /// </summary>
        private void CloseProject()
        {
            if (AssociatedObject.Dictionary != null)
	        {
                AssociatedObject.Dictionary.CloseProject();
	        }

           

            if (AssociatedObject.Properties != null)
            {
                AssociatedObject.Properties.CloseProject();
            }

            if (AssociatedObject.Depositary != null)
            {
                AssociatedObject.Depositary.CloseProject();
            }
        }
    }
}
