/*
 * A WinForms tab page that hosts a WPF ToolLayoutGrid through an ElementHost and arranges up to
 * three tools in it: a main tool and two auxiliary ones. SetTools only stores the tools, and
 * ApplyLayout must be called afterward to place them in the grid according to a TabPageLayoutType.
 * The splitter properties express panel sizes as fractions of star lengths. The tab-index methods
 * read and write the selection of auxiliary tools of known types. PrepareTabPageToRemoving tears
 * down the host and grid, after which ToolContainer is null, while the page title and Modifiable
 * are taken from the main tool.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using SyreLio.Core.UI.ToolContainer;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools;
using SyreLio.GmasIEC61131Programming.View.WpfView;
using TextBox=System.Windows.Controls.TextBox;

namespace SyreLio.GmasIEC61131Programming.View.TabContainer
{
	/// <summary>
	/// Basic class of page with special layout and ability to share tools.
	/// </summary>
    public class BaseTabPageWithLayout : TabPageWithColorSimple, IPageWithLayout, IModifiableOwner
    {
        #region Ctors
        public BaseTabPageWithLayout()
		{
			IsIconVisible = true;

			// The grid is created before the host so it can be assigned as the host's Child, and
			// Dock Fill makes the host cover the whole page.
			ToolContainer = new ToolLayoutGrid();
			elementHost = new System.Windows.Forms.Integration.ElementHost
			              	{
			                    Child = ToolContainer,
			                    Dock = DockStyle.Fill
			              	};
            this.Controls.Add(elementHost);

		}
		#endregion
        #region ProgrammingModel

        public ComponentModel Component { get; set; }

        #endregion

        #region Layout

        public ToolLayoutGrid ToolContainer { get; protected set; }

        public object MainTool { get; protected set; }

        public object AuxiliaryTopTool { get; protected set; }

        public object AuxiliaryBottomTool { get; protected set; }

        /// <summary>
        /// Nothing is shown until ApplyLayout runs, and any argument left out clears that slot to
        /// null.
        /// </summary>
        public virtual void SetTools(object main = null, object auxiliaryTop = null, object auxiliaryBottom = null)
        {
            MainTool = main;
            AuxiliaryTopTool = auxiliaryTop;
            AuxiliaryBottomTool = auxiliaryBottom;
        }

        public bool IsIconVisible { get; set; }

        public void ApplyLayout(TabPageLayoutType layoutType)
		{
			TabPageLayoutType = layoutType;

			// A value with no case here leaves the grid as it was, even though TabPageLayoutType
			// already holds the new value.
			switch (TabPageLayoutType)
			{
				case TabPageLayoutType.MainTool:
                    {
                        ToolContainer.ApplyLayout(ToolLayout.OnlyMainPanel, MainTool, null, null, null);
                        break;
                    }
				case TabPageLayoutType.MainToolWithTopAuxiliaryTool:
					{
                        ToolContainer.ApplyLayout(ToolLayout.MainAndTopRightPanel, MainTool, AuxiliaryTopTool, null, null);
						break;
					}
				case TabPageLayoutType.MainToolWithBottomAuxiliaryTool:
					{
                        // The bottom auxiliary tool goes into the same slot and
                        // MainAndTopRightPanel layout that the top tool uses in the previous case.
                        ToolContainer.ApplyLayout(ToolLayout.MainAndTopRightPanel, MainTool, AuxiliaryBottomTool, null, null);
						break;
					}
				case TabPageLayoutType.MainToolWithTwoAuxiliaryTools:
					{
                        ToolContainer.ApplyLayout(ToolLayout.MainAndBothRightPanel, MainTool, AuxiliaryTopTool, AuxiliaryBottomTool, null);
						break;
					}
			}
		}
        
        public virtual void UpdateTitle()
        {
            if (MainTool == null)
            {
                return;
            }

            // A WinForms control supplies its Text, and other tools must implement
            // IControlWithTitle, or the title stays unchanged.
            if (MainTool is System.Windows.Forms.Control)
            {
                this.Text = (MainTool as System.Windows.Forms.Control).Text;
            }
            else if (MainTool is IControlWithTitle)
            {
                this.Text = (MainTool as IControlWithTitle).Title;
            }
        }

		#region SplitterDistance

		public double MainSplitterDistance
		{
            get
            {
                var width = ToolContainer.LeftPanelWidth;
                // Returns the left share of the total star width, e.g. widths 3* and 1* give 3 /
                // (3 + 1) = 0.75.
                return width.Value / (ToolContainer.LeftPanelWidth.Value + ToolContainer.RightPanelWidth.Value);
            }
			set
			{
			    // Values outside 0.05..0.95 fall back to 0.75, e.g. 0.99 gives 0.75* on the left
			    // and 0.25* on the right.
			    if (value > 0.95 || value < 0.05)
			    {
			        value = 0.75;
			    }
                ToolContainer.LeftPanelWidth = new GridLength(value, GridUnitType.Star);
                ToolContainer.RightPanelWidth = new GridLength(1 - value, GridUnitType.Star);
			}
		}

        public double AuxiliarySplitterDistance
        {
            get
            {
                var width = ToolContainer.TopRightPanelHeight;
                // Same ratio as MainSplitterDistance, but computed from the heights of the two
                // right panels.
                return width.Value / (ToolContainer.TopRightPanelHeight.Value + ToolContainer.BottomRightPanelHeight.Value);
            }
            set
            {
                // Out-of-range values reset to an even 0.5 split between top and bottom.
                if (value > 0.95 || value < 0.05)
                {
                    value = 0.5;
                }
                ToolContainer.TopRightPanelHeight = new GridLength(value, GridUnitType.Star);
                ToolContainer.BottomRightPanelHeight = new GridLength(1 - value, GridUnitType.Star);
            }
        }
		#endregion
		#region AuxiliaryTab

		public int GetAuxiliaryTopTabIndex()
		{
            var programmingToolsView = AuxiliaryTopTool as ProgrammingToolsView;

            // Returns 0 when the tool is not a ProgrammingToolsView or has no view model.
            if (programmingToolsView == null || programmingToolsView.ViewModel == null)
		    {
		        return 0;
		    }

            return (int)programmingToolsView.ViewModel.SelectedToolType;
        }

        public void SetAuxiliaryTopTabIndex(int index)
        {
            var programmingToolsView = AuxiliaryTopTool as ProgrammingToolsView;
            if (programmingToolsView == null)
            {
                return;
            }
            // An index that is not a defined ProgrammingToolType falls back to
            // default(ProgrammingToolType), the enum value 0.
            var programmingToolType = typeof (ProgrammingToolType).IsEnumDefined(index)
                                          ? (ProgrammingToolType)index
                                          : default(ProgrammingToolType);
            programmingToolsView.ViewModel.SelectedToolType = programmingToolType;
        }

        public int GetAuxiliaryBottomTabIndex()
        {
            var objectsDepositaryControl = AuxiliaryBottomTool as ObjectsDepositaryControl;

            if (objectsDepositaryControl == null)
            {
                return 0;
            }

            // The enum is returned as its integer value, which SetAuxiliaryBottomTabIndex accepts
            // back.
            return (int)objectsDepositaryControl.GetSelectedToolType();
        
        }

        public void SetAuxiliaryBottomTabIndex(int index)
        {
            var objectsDepositaryControl = AuxiliaryBottomTool as ObjectsDepositaryControl;
            if (objectsDepositaryControl == null)
            {
                return;
            }

            // Undefined indices map to the enum's zero value before the control is asked to select
            // that tool.
            var objectsDepositaryToolType = typeof (ObjectsDepositaryToolType).IsEnumDefined(index)
                                                ? (ObjectsDepositaryToolType) index
                                                : default(ObjectsDepositaryToolType);

            objectsDepositaryControl.SelectToolByType(objectsDepositaryToolType);
        }
        #endregion
		#endregion

        public TabPageLayoutType TabPageLayoutType { get; set; }

        /// <summary>
        /// Null when the main tool does not implement IBaseEditor.
        /// </summary>
        public virtual IBaseEditor TabPageInnerEditor
        {
            get { return MainTool as IBaseEditor; }
        }

        public virtual void PrepareTabPageToRemoving()
        {
            DisposeElementHost();
        }

        #region ElementHost

        protected void DisposeElementHost()
        {
            if (elementHost != null)
            {
                if (elementHost.Child is FrameworkElement)
                {
                    FrameworkElement childFrameworkElement = elementHost.Child as FrameworkElement;
                    // Builds a delegate bound to the host instance from the method name
                    // childFrameworkElement_SizeChanged, so it can be removed from the child's
                    // SizeChanged event. Delegate.CreateDelegate throws if no matching method is
                    // found.
                    var sizeChangedEventHandler = (System.Windows.SizeChangedEventHandler)
                    Delegate.CreateDelegate(
                        typeof(System.Windows.SizeChangedEventHandler), elementHost, "childFrameworkElement_SizeChanged");

                    childFrameworkElement.SizeChanged -= sizeChangedEventHandler;
                }

                // The tool boxes are disposed before ToolContainer is cleared. Afterwards
                // ToolContainer is null, so the layout and splitter members can no longer be used
                // on this page.
                ToolContainer.DisposeToolBoxes();
                ToolContainer = null;
                // Detaches the child before disposing the host, then drops the host from its
                // parent and from the field, so a second call does nothing.
                elementHost.Child = null;
                elementHost.Dispose();
                elementHost.Parent = null;
                elementHost = null;
            }
            

        }
        private System.Windows.Forms.Integration.ElementHost elementHost;
        


        #endregion


        #region IModifiableOwner Members

        public IModifiable Modifiable
        {
            get { return GetModifiableMain(this); }
        }

        /// <summary>
        /// Static so it can be called with a null page. Returns null when there is no page, no main
        /// tool, or the main tool is not an IModifiableOwner.
        /// </summary>
        public static IModifiable GetModifiableMain(BaseTabPageWithLayout page)
        {
            if (page == null || page.MainTool == null)
            {
                return null;
            }

            var owner = page.MainTool as IModifiableOwner;

            if (owner == null)
            {
                return null;
            }

            return owner.Modifiable;

        }
        #endregion

        public virtual void UpdateToolsAccessibility()
        {
            
        }
    }
}
