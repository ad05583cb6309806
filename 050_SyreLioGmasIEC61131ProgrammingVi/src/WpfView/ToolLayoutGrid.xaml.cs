/*
 * Hosts up to four tool views, WPF elements or Windows Forms controls, in a grid control whose
 * arrangement is chosen by a ToolLayout value and whose row and column sizes are exposed as
 * GridLength dependency properties. Callers pass tools to ApplyLayout or SetTools, which wrap each
 * Windows Forms control in a WindowsFormsHost through ToolBoxing before storing it in the
 * FirstTool to FourthTool slots. ToolUnboxing and GetToolSize reverse that wrapping to reach the
 * underlying tool and its size. Per-tool minimum and maximum sizes are plain properties with
 * change notification, and each setter also announces the combined limits that depend on it.
 * DisposeToolBoxes releases hosted Windows Forms controls when the tools are no longer needed.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using SyreLio.Core.UI.ToolContainer;


namespace SyreLio.GmasIEC61131Programming.View.WpfView
{
   /// <summary>
   /// Interaction logic for ToolLayoutGrid.xaml
   /// </summary>
   public partial class ToolLayoutGrid : INotifyPropertyChanged
   {
      /// <summary>
      /// Selected arrangement of the tool slots; it defaults to ToolLayout.None, and its validation
      /// callback accepts every value.
      /// </summary>
      public static readonly DependencyProperty LayoutTypeProperty =
    DependencyProperty.Register("LayoutType", typeof(ToolLayout), typeof(ToolLayoutGrid), new FrameworkPropertyMetadata(ToolLayout.None),
     OnValidateToolLayout);

      /// <summary>
      /// Tool slots hold the stored element itself, which ToolBoxing has already turned into a
      /// WindowsFormsHost when the tool was a Windows Forms control; each defaults to null.
      /// </summary>
      public static readonly DependencyProperty FirstToolProperty =
    DependencyProperty.Register("FirstTool", typeof(FrameworkElement), typeof(ToolLayoutGrid), new FrameworkPropertyMetadata(null), OnValidateTool);

      public static readonly DependencyProperty SecondToolProperty =
    DependencyProperty.Register("SecondTool", typeof(FrameworkElement), typeof(ToolLayoutGrid), new FrameworkPropertyMetadata(null), OnValidateTool);

      public static readonly DependencyProperty ThirdToolProperty =
   DependencyProperty.Register("ThirdTool", typeof(FrameworkElement), typeof(ToolLayoutGrid), new FrameworkPropertyMetadata(null), OnValidateTool);

      public static readonly DependencyProperty FourthToolProperty =
  DependencyProperty.Register("FourthTool", typeof(FrameworkElement), typeof(ToolLayoutGrid), new FrameworkPropertyMetadata(null), OnValidateTool);

      /// <summary>
      /// Width and height properties default to GridLength.Auto here, but the constructor replaces
      /// each with a star value, so Auto applies only if a caller sets it again; OnValidateTool
      /// accepts every value.
      /// </summary>
      public static readonly DependencyProperty RightPanelWidthProperty =
     DependencyProperty.Register("RightPanelWidth", typeof(GridLength), typeof(ToolLayoutGrid), new FrameworkPropertyMetadata(GridLength.Auto), OnValidateTool);

      public static readonly DependencyProperty LeftPanelWidthProperty =
    DependencyProperty.Register("LeftPanelWidth", typeof(GridLength), typeof(ToolLayoutGrid), new FrameworkPropertyMetadata(GridLength.Auto), OnValidateTool);

      public static readonly DependencyProperty RightTopPanelWidthProperty =
     DependencyProperty.Register("RightTopPanelWidth", typeof(GridLength), typeof(ToolLayoutGrid), new FrameworkPropertyMetadata(GridLength.Auto), OnValidateTool);

      public static readonly DependencyProperty LeftTopPanelWidthProperty =
    DependencyProperty.Register("LeftTopPanelWidth", typeof(GridLength), typeof(ToolLayoutGrid), new FrameworkPropertyMetadata(GridLength.Auto), OnValidateTool);

      public static readonly DependencyProperty RightBottomPanelWidthProperty =
   DependencyProperty.Register("RightBottomPanelWidth", typeof(GridLength), typeof(ToolLayoutGrid), new FrameworkPropertyMetadata(GridLength.Auto), OnValidateTool);

      public static readonly DependencyProperty LeftBottomPanelWidthProperty =
 DependencyProperty.Register("LeftBottomPanelWidth", typeof(GridLength), typeof(ToolLayoutGrid), new FrameworkPropertyMetadata(GridLength.Auto), OnValidateTool);

      public static readonly DependencyProperty TopPanelHeightProperty =
  DependencyProperty.Register("TopPanelHeight", typeof(GridLength), typeof(ToolLayoutGrid), new FrameworkPropertyMetadata(GridLength.Auto), OnValidateTool);

      public static readonly DependencyProperty BottomPanelHeightProperty =
DependencyProperty.Register("BottomPanelHeight", typeof(GridLength), typeof(ToolLayoutGrid), new FrameworkPropertyMetadata(GridLength.Auto), OnValidateTool);

      public static readonly DependencyProperty TopLeftPanelHeightProperty =
DependencyProperty.Register("TopLeftPanelHeight", typeof(GridLength), typeof(ToolLayoutGrid), new FrameworkPropertyMetadata(GridLength.Auto), OnValidateTool);

      public static readonly DependencyProperty BottomLeftPanelHeightProperty =
DependencyProperty.Register("BottomLeftPanelHeight", typeof(GridLength), typeof(ToolLayoutGrid), new FrameworkPropertyMetadata(GridLength.Auto), OnValidateTool);

      public static readonly DependencyProperty TopRightPanelHeightProperty =
DependencyProperty.Register("TopRightPanelHeight", typeof(GridLength), typeof(ToolLayoutGrid), new FrameworkPropertyMetadata(GridLength.Auto), OnValidateTool);

      public static readonly DependencyProperty BottomRightPanelHeightProperty =
DependencyProperty.Register("BottomRightPanelHeight", typeof(GridLength), typeof(ToolLayoutGrid), new FrameworkPropertyMetadata(GridLength.Auto), OnValidateTool);

      static ToolLayoutGrid()
      {
         // Makes WPF look up the default style keyed by ToolLayoutGrid itself rather than the
         // style of its base type.
         DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolLayoutGrid),
             new FrameworkPropertyMetadata(typeof(ToolLayoutGrid)));
      }

      public ToolLayoutGrid()
      {
         // Every tool starts with the same loose bounds of 10 to 10000 pixels per side, so the
         // combined limits start at the same 10 and 10000 until a caller narrows one tool.
         FirstToolMaxWidth = 10000;
         FirstToolMinWidth = 10;
         FirstToolMaxHeight = 10000;
         FirstToolMinHeight = 10;
         SecondToolMaxWidth = 10000;
         SecondToolMinWidth = 10;
         SecondToolMaxHeight = 10000;
         SecondToolMinHeight = 10;
         ThirdToolMaxWidth = 10000;
         ThirdToolMinWidth = 10;
         ThirdToolMaxHeight = 10000;
         ThirdToolMinHeight = 10;
         FourthToolMaxWidth = 10000;
         FourthToolMinWidth = 10;
         FourthToolMaxHeight = 10000;
         FourthToolMinHeight = 10;

         // Star sizes divide space in proportion, so 0.75* next to 0.25* takes three quarters, 600
         // of 800 pixels, while the 0.5* pairs split evenly.
         LeftPanelWidth = new GridLength(0.75, GridUnitType.Star);
         RightPanelWidth = new GridLength(0.25, GridUnitType.Star);
         TopPanelHeight = new GridLength(0.75, GridUnitType.Star);
         BottomPanelHeight = new GridLength(0.25, GridUnitType.Star);
         RightTopPanelWidth = new GridLength(0.25, GridUnitType.Star);
         RightBottomPanelWidth = new GridLength(0.25, GridUnitType.Star);
         LeftTopPanelWidth = new GridLength(0.75, GridUnitType.Star);
         LeftBottomPanelWidth = new GridLength(0.75, GridUnitType.Star);
         TopLeftPanelHeight = new GridLength(0.5, GridUnitType.Star);
         TopRightPanelHeight = new GridLength(0.5, GridUnitType.Star);
         BottomLeftPanelHeight = new GridLength(0.5, GridUnitType.Star);
         BottomRightPanelHeight = new GridLength(0.5, GridUnitType.Star);

         // Runs after the defaults above, so values set in code are already in place when the
         // component's markup is loaded.
         InitializeComponent();
      }

      #region DependencyProperty Accessors
      /// <summary>
      /// Wrappers over the dependency properties; bindings and styles write the dependency
      /// properties directly, so these accessors hold no extra logic.
      /// </summary>
      public ToolLayout LayoutType
      {
         get { return (ToolLayout)GetValue(LayoutTypeProperty); }
         set { SetValue(LayoutTypeProperty, value); }
      }

      public FrameworkElement FirstTool
      {
         get { return (FrameworkElement)GetValue(FirstToolProperty); }
         set { SetValue(FirstToolProperty, value); }
      }

      public FrameworkElement SecondTool
      {
         get { return (FrameworkElement)GetValue(SecondToolProperty); }
         set { SetValue(SecondToolProperty, value); }
      }

      public FrameworkElement ThirdTool
      {
         get { return (FrameworkElement)GetValue(ThirdToolProperty); }
         set { SetValue(ThirdToolProperty, value); }
      }

      public FrameworkElement FourthTool
      {
         get { return (FrameworkElement)GetValue(FourthToolProperty); }
         set { SetValue(FourthToolProperty, value); }
      }

      public GridLength RightPanelWidth
      {
         get { return (GridLength)GetValue(RightPanelWidthProperty); }
         set { SetValue(RightPanelWidthProperty, value); }
      }

      public GridLength LeftPanelWidth
      {
         get { return (GridLength)GetValue(LeftPanelWidthProperty); }
         set { SetValue(LeftPanelWidthProperty, value); }
      }

      public GridLength RightTopPanelWidth
      {
         get { return (GridLength)GetValue(RightTopPanelWidthProperty); }
         set { SetValue(RightTopPanelWidthProperty, value); }
      }

      public GridLength LeftTopPanelWidth
      {
         get { return (GridLength)GetValue(LeftTopPanelWidthProperty); }
         set { SetValue(LeftTopPanelWidthProperty, value); }
      }

      public GridLength RightBottomPanelWidth
      {
         get { return (GridLength)GetValue(RightBottomPanelWidthProperty); }
         set { SetValue(RightBottomPanelWidthProperty, value); }
      }

      public GridLength LeftBottomPanelWidth
      {
         get { return (GridLength)GetValue(LeftBottomPanelWidthProperty); }
         set { SetValue(LeftBottomPanelWidthProperty, value); }
      }

      public GridLength TopPanelHeight
      {
         get { return (GridLength)GetValue(TopPanelHeightProperty); }
         set { SetValue(TopPanelHeightProperty, value); }
      }

      public GridLength BottomPanelHeight
      {
         get { return (GridLength)GetValue(BottomPanelHeightProperty); }
         set { SetValue(BottomPanelHeightProperty, value); }
      }

      public GridLength TopLeftPanelHeight
      {
         get { return (GridLength)GetValue(TopLeftPanelHeightProperty); }
         set { SetValue(TopLeftPanelHeightProperty, value); }
      }

      public GridLength BottomLeftPanelHeight
      {
         get { return (GridLength)GetValue(BottomLeftPanelHeightProperty); }
         set { SetValue(BottomLeftPanelHeightProperty, value); }
      }

      public GridLength TopRightPanelHeight
      {
         get { return (GridLength)GetValue(TopRightPanelHeightProperty); }
         set { SetValue(TopRightPanelHeightProperty, value); }
      }

      public GridLength BottomRightPanelHeight
      {
         get { return (GridLength)GetValue(BottomRightPanelHeightProperty); }
         set { SetValue(BottomRightPanelHeightProperty, value); }
      }
      #endregion

      #region Private Variables
      /// <summary>
      /// Backing fields for the per-tool size limits; unlike the grid lengths they are plain
      /// fields, so changes are reported through PropertyChanged rather than the dependency
      /// property system.
      /// </summary>
      private double firstToolMaxWidth;
      private double firstToolMinWidth;
      private double firstToolMaxHeight;
      private double firstToolMinHeight;

      private double secondToolMaxWidth;
      private double secondToolMinWidth;
      private double secondToolMaxHeight;
      private double secondToolMinHeight;

      private double thirdToolMaxWidth;
      private double thirdToolMinWidth;
      private double thirdToolMaxHeight;
      private double thirdToolMinHeight;

      private double fourthToolMaxWidth;
      private double fourthToolMinWidth;
      private double fourthToolMaxHeight;
      private double fourthToolMinHeight;
      #endregion

      #region Public Native Proerties

      /// <summary>
      /// Changing a tool's limit also raises PropertyChanged for every combined property that reads
      /// it, because those combined properties have no setter and would otherwise never signal a
      /// change.
      /// </summary>
      public double FirstToolMaxWidth
      {
         get { return firstToolMaxWidth; }
         set
         {
            firstToolMaxWidth = value;
            OnPropertyChanged("FirstToolMaxWidth");
            OnPropertyChanged("FirstOrThirdToolMaxWidth");
            OnPropertyChanged("FirstOrFourthToolMaxWidth");
         }
      }

      public double FirstToolMinWidth
      {
         get { return firstToolMinWidth; }
         set
         {
            firstToolMinWidth = value;
            OnPropertyChanged("FirstToolMinWidth");
            OnPropertyChanged("FirstOrThirdToolMinWidth");
            OnPropertyChanged("FirstOrFourthToolMinWidth");

         }
      }

      /// <summary>
      /// Height limits of the first tool feed only the first-and-second combination, while its
      /// width limits feed the first-and-third and first-and-fourth combinations.
      /// </summary>
      public double FirstToolMaxHeight
      {
         get { return firstToolMaxHeight; }
         set
         {
            firstToolMaxHeight = value;
            OnPropertyChanged("FirstToolMaxHeight");
            OnPropertyChanged("FirstOrSecondToolMaxHeight");
         }
      }

      public double FirstToolMinHeight
      {
         get { return firstToolMinHeight; }
         set
         {
            firstToolMinHeight = value;
            OnPropertyChanged("FirstToolMinHeight");
            OnPropertyChanged("FirstOrSecondToolMinHeight");
         }
      }

      /// <summary>
      /// The second tool's widths pair only with the third tool, but its heights pair with both the
      /// first and the third.
      /// </summary>
      public double SecondToolMaxWidth
      {
         get { return secondToolMaxWidth; }
         set
         {
            secondToolMaxWidth = value;
            OnPropertyChanged("SecondToolMaxWidth");
            OnPropertyChanged("SecondOrThirdToolMaxWidth");
         }
      }

      public double SecondToolMinWidth
      {
         get { return secondToolMinWidth; }
         set
         {
            secondToolMinWidth = value;
            OnPropertyChanged("SecondToolMinWidth");
            OnPropertyChanged("SecondOrThirdToolMinWidth");
         }
      }

      public double SecondToolMaxHeight
      {
         get { return secondToolMaxHeight; }
         set
         {
            secondToolMaxHeight = value;
            OnPropertyChanged("SecondToolMaxHeight");
            OnPropertyChanged("FirstOrSecondToolMaxHeight");
            OnPropertyChanged("SecondOrThirdToolMaxHeight");
         }
      }

      public double SecondToolMinHeight
      {
         get { return secondToolMinHeight; }
         set
         {
            secondToolMinHeight = value;
            OnPropertyChanged("SecondToolMinHeight");
            OnPropertyChanged("FirstOrSecondToolMinHeight");
            OnPropertyChanged("SecondOrThirdToolMinHeight");
         }
      }

      /// <summary>
      /// The third tool is the only one whose widths and heights each take part in two
      /// combinations.
      /// </summary>
      public double ThirdToolMaxWidth
      {
         get { return thirdToolMaxWidth; }
         set
         {
            thirdToolMaxWidth = value;
            OnPropertyChanged("ThirdToolMaxWidth");
            OnPropertyChanged("FirstOrThirdToolMaxWidth");
            OnPropertyChanged("SecondOrThirdToolMaxWidth");
         }
      }

      public double ThirdToolMinWidth
      {
         get { return thirdToolMinWidth; }
         set
         {
            thirdToolMinWidth = value;
            OnPropertyChanged("ThirdToolMinWidth");
            OnPropertyChanged("FirstOrThirdToolMinWidth");
            OnPropertyChanged("SecondOrThirdToolMinWidth");

         }
      }

      public double ThirdToolMaxHeight
      {
         get { return thirdToolMaxHeight; }
         set
         {
            thirdToolMaxHeight = value;
            OnPropertyChanged("ThirdToolMaxHeight");
            OnPropertyChanged("SecondOrThirdToolMaxHeight");
            OnPropertyChanged("ThirdOrFourthToolMaxHeight");
         }
      }

      public double ThirdToolMinHeight
      {
         get { return thirdToolMinHeight; }
         set
         {
            thirdToolMinHeight = value;
            OnPropertyChanged("ThirdToolMinHeight");
            OnPropertyChanged("SecondOrThirdToolMinHeight");
            OnPropertyChanged("ThirdOrFourthToolMinHeight");
         }
      }

      /// <summary>
      /// The fourth tool's widths pair with the first tool and its heights with the third.
      /// </summary>
      public double FourthToolMaxWidth
      {
         get { return fourthToolMaxWidth; }
         set
         {
            fourthToolMaxWidth = value;
            OnPropertyChanged("FourthToolMaxWidth");
            OnPropertyChanged("FirstOrFourthToolMaxWidth");
         }
      }

      public double FourthToolMinWidth
      {
         get { return fourthToolMinWidth; }
         set
         {
            fourthToolMinWidth = value;
            OnPropertyChanged("FourthToolMinWidth");
            OnPropertyChanged("FirstOrFourthToolMinWidth");
         }
      }

      public double FourthToolMaxHeight
      {
         get { return fourthToolMaxHeight; }
         set
         {
            fourthToolMaxHeight = value;
            OnPropertyChanged("FourthToolMaxHeight");
            OnPropertyChanged("ThirdOrFourthToolMaxHeight");
         }
      }

      public double FourthToolMinHeight
      {
         get { return fourthToolMinHeight; }
         set
         {
            fourthToolMinHeight = value;
            OnPropertyChanged("FourthToolMinHeight");
            OnPropertyChanged("ThirdOrFourthToolMinHeight");
         }
      }
      #endregion

      #region Public Clusterred Proerties

      /// <summary>
      /// The combined limits give the tighter bound for space shared by two tools: the smaller of
      /// two maxima and the larger of two minima, for example maxima of 10000 and 400 give 400, and
      /// minima of 10 and 50 give 50.
      /// </summary>
      public double FirstOrSecondToolMaxHeight
      {
         get { return Math.Min(FirstToolMaxHeight, SecondToolMaxHeight); }
      }

      public double FirstOrSecondToolMinHeight
      {
         get { return Math.Max(FirstToolMinHeight, SecondToolMinHeight); }
      }

      public double SecondOrThirdToolMaxHeight
      {
         get { return Math.Min(SecondToolMaxHeight, ThirdToolMaxHeight); }
      }

      public double SecondOrThirdToolMinHeight
      {
         get { return Math.Max(SecondToolMinHeight, ThirdToolMinHeight); }
      }

      public double ThirdOrFourthToolMaxHeight
      {
         get { return Math.Min(ThirdToolMaxHeight, FourthToolMaxHeight); }
      }

      public double ThirdOrFourthToolMinHeight
      {
         get { return Math.Max(ThirdToolMinHeight, FourthToolMinHeight); }
      }

      /// <summary>
      /// Widths are combined for the second-and-third, first-and-third and first-and-fourth pairs
      /// only; no first-and-second or third-and-fourth width combination exists.
      /// </summary>
      public double SecondOrThirdToolMaxWidth
      {
         get { return Math.Min(SecondToolMaxWidth, ThirdToolMaxWidth); }
      }

      public double SecondOrThirdToolMinWidth
      {
         get { return Math.Max(SecondToolMinWidth, ThirdToolMinWidth); }
      }

      public double FirstOrThirdToolMaxWidth
      {
         get { return Math.Min(FirstToolMaxWidth, ThirdToolMaxWidth); }
      }

      public double FirstOrThirdToolMinWidth
      {
         get { return Math.Max(FirstToolMinWidth, ThirdToolMinWidth); }
      }

      public double FirstOrFourthToolMaxWidth
      {
         get { return Math.Min(FirstToolMaxWidth, FourthToolMaxWidth); }
      }

      public double FirstOrFourthToolMinWidth
      {
         get { return Math.Max(FirstToolMinWidth, FourthToolMinWidth); }
      }
      #endregion

      /// <summary>
      /// Tools are stored before LayoutType changes, so anything reacting to the new layout already
      /// sees the new tools; omitted tools become null and empty their slots.
      /// </summary>
      public void ApplyLayout(ToolLayout layout, object first, object second = null, object third = null, object fourth = null)
      {
         SetTools(first, second, third, fourth);
         LayoutType = layout;
      }

      /// <summary>
      /// Replaces all four slots on every call, so a slot passed null is cleared; the previous
      /// tools are not disposed here, and any previously hosted Windows Forms controls are released
      /// only through DisposeToolBoxes or DisposeBox.
      /// </summary>
      public void SetTools(object first, object second = null, object third = null, object fourth = null)
      {
         FirstTool = ToolBoxing(first);
         SecondTool = ToolBoxing(second);
         ThirdTool = ToolBoxing(third);
         FourthTool = ToolBoxing(fourth);
      }

      /// <summary>
      /// Only slots holding a WindowsFormsHost are affected, since DisposeBox ignores plain WPF
      /// elements; the slots still reference the disposed hosts afterwards, so they are normally
      /// replaced or cleared before reuse.
      /// </summary>
      public void DisposeToolBoxes()
      {
         if (FirstTool != null)
            DisposeBox(FirstTool);
         if (SecondTool != null)
            DisposeBox(SecondTool);
         if (ThirdTool != null)
            DisposeBox(ThirdTool);
         if (FourthTool != null)
            DisposeBox(FourthTool);
      }

      #region Private and internal methods
      /// <summary>
      /// Registered as the validation callback of LayoutTypeProperty; returning true accepts every
      /// value.
      /// </summary>
      private static bool OnValidateToolLayout(object value)
      {
         return true;
      }

      /// <summary>
      /// Shared validation callback for the tool slots and all grid lengths; returning true accepts
      /// every value, including null tools.
      /// </summary>
      private static bool OnValidateTool(object value)
      {
         return true;
      }

      /// <summary>
      /// Raised for the native size limits and their combined properties, which are not dependency
      /// properties and so need their own change notification.
      /// </summary>
      public event PropertyChangedEventHandler PropertyChanged;

      /// <summary>
      /// The handler is copied to a local first so that a subscriber removed between the null check
      /// and the call cannot leave a null delegate to invoke; the setters pass names explicitly
      /// because one setter announces several properties.
      /// </summary>
      protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
      {
         var handler = PropertyChanged;
         if (handler != null)
            handler(this, new PropertyChangedEventArgs(propertyName));
      }

      /// <summary>
      /// Disposes the hosted Windows Forms control, detaches it from the host and then disposes the
      /// host; a plain WPF element or a host with no child is left untouched.
      /// </summary>
      public static void DisposeBox(FrameworkElement element)
      {
         var box = element as WindowsFormsHost;
         if (box != null && box.Child != null)
         {
            box.Child.Dispose();
            box.Child = null;
            box.Dispose();
         }
      }

      /// <summary>
      /// Returns the tool as it was before ToolBoxing: the child control for a WindowsFormsHost,
      /// the element itself otherwise, with isWpf set true only in that last case.
      /// </summary>
      public static object ToolUnboxing(FrameworkElement element, out bool isWpf)
      {
         // A null slot reports isWpf false and returns null, which callers such as GetToolSize
         // treat as no tool.
         if (element == null)
         {
            isWpf = false;
            return null;
         }

         var tool = element as WindowsFormsHost;
         if (tool == null)
         {
            isWpf = true;
            return element;
         }

         isWpf = false;
         return tool.Child;
      }

      /// <summary>
      /// Windows Forms controls get a new WindowsFormsHost on every call, so boxing the same
      /// control twice creates two hosts; a value that is neither a Windows Forms control nor a
      /// FrameworkElement yields null, the same as an empty slot.
      /// </summary>
      public static FrameworkElement ToolBoxing(object value)
      {
         if (value == null)
            return null;

         var windowsFormsControl = value as System.Windows.Forms.Control;
         if (windowsFormsControl != null)
            return new WindowsFormsHost() { Child = windowsFormsControl };

         return value as FrameworkElement;
      }


      /// <summary>
      /// Reports the size of a slot's underlying tool and returns false, with both sizes 0, when
      /// there is no tool or its type does not match.
      /// </summary>
      public static bool GetToolSize(FrameworkElement element, out double width, out double height)
      {
         bool isWpf;

         // Unboxing decides which size source applies: WPF elements report their rendered size,
         // Windows Forms controls their own Width and Height.
         var tool = ToolUnboxing(element, out isWpf);
         if (tool == null)
         {
            width = 0;
            height = 0;
            return false;
         }

         FrameworkElement windowsFormsControl;
         if (isWpf)
         {
            windowsFormsControl = tool as FrameworkElement;
            if (windowsFormsControl == null)
            {
               width = 0;
               height = 0;
               return false;
            }

            // ActualWidth and ActualHeight come from the last layout pass, so an element that has
            // not yet been measured and arranged reports 0 by 0 while the method still returns
            // true.
            width = windowsFormsControl.ActualWidth;
            height = windowsFormsControl.ActualHeight;
            return true;
         }

         // Reached only for a host's child; despite its name this variable holds the Windows Forms
         // control.
         var wpfControl = tool as System.Windows.Forms.Control;
         if (wpfControl == null)
         {
            width = 0;
            height = 0;
            return false;
         }

         // Width and Height come from the Windows Forms control's bounds, which the host may
         // change when it arranges the control.
         width = wpfControl.Width;
         height = wpfControl.Height;
         return true;
      }
      #endregion
   }
}
