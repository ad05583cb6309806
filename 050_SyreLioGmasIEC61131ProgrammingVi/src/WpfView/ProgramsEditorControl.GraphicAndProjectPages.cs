using SyreLio.GmasIEC61131Programming.Model.Events;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors;
using SyreLio.GmasIEC61131Programming.View.ProgramEditors.Tools;
using SyreLio.GmasIEC61131Programming.View.TabContainer;
using SyreLio.GmasIEC61131Programming.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SyreLio.GmasIEC61131Programming.View.WpfView
{
    /// <summary>
    /// Interaction logic for ProgramsEditorUserControl.xaml
    /// </summary>
    public partial class ProgramsEditorControl : UserControl, IWeakEventListener, INotifyPropertyChanged
    {
        #region Methods


        #region Handling programs

        /// <summary>
        /// Apply instance to the UDFB.
        /// </summary>
        /// <param name="programModel">the program model to update</param>
        /// <param name="page">the page to update</param>
        private void ApplyInstance(ProgramModel programModel, ComponentTabViewModel page)
        {
            // If the model is not UDFB or does not have initial instance set, exit the method.
            if (!programModel.IsUDFB() || string.IsNullOrEmpty(programModel.InitialInstance))
            {
                return;
            }

            // Find the editor and exit the function if the editor does not support UDFB instances.
            IBaseEditor editor = GetEditor(page);
            if (editor == null || editor.InnerEditor == null)
            {
                return;
            }

            // Check that the UDFB declaration has the instance, otherwise, exit the method.
            UDFBInstanceModel instance = programModel.FindInitialInstance();
            if (instance == null)
            {
                return;
            }

            // Update the editor instance.
            editor.InnerEditor.SetParent(instance.InstanceParent);
            editor.InnerEditor.SetInstance(instance.InstanceName);

            // Update the program.
            IModifiableOwner modifiableOwner = editor as IModifiableOwner;
            if (modifiableOwner == null || modifiableOwner.Modifiable == null)
            {
                return;
            }

            modifiableOwner.Modifiable.InvokeModified(EventArgs.Empty);
        }

        #endregion

        #region Handling graphics

        /// <summary>
        /// Finds the page with the given graphic model.
        /// </summary>
        /// <param name="graphic">the graphic model</param>
        /// <returns>the page with the graphic editor</returns>
        public ComponentTabViewModel FindGraphicPage(GraphicModel graphic)
        {
            if (graphic == null)
            {
                return null;
            }

            return this.ViewModel.TabsContainerViewModel.Tabs.FirstOrDefault(page => (page.Component as GraphicModel) == graphic);
        }

        /// <summary>
        /// Finds the editor of the given graphic page.
        /// </summary>
        /// <param name="graphic">the graphic model</param>
        /// <returns>the found editor</returns>
        public IBaseEditor FindGraphicEditor(GraphicModel graphic)
        {
            // Find page, and return null if no page found.
            ComponentTabViewModel page = FindGraphicPage(graphic);
            if (page == null)
            {
                return null;
            }

            // Return the page editor.
            return GetEditor(page);
        }

        /// <summary>
        /// Closes the graphic editor.
        /// </summary>
        /// <param name="graphic">the graphic model</param>
        /// <param name="needSave">if they need to be saved, sped in true</param>
        public void CloseGraphicEditor(GraphicModel graphic, bool needSave = true)
        {
            // Find page, and exit the method if there is no such page.
            ComponentTabViewModel page = FindGraphicPage(graphic);
            if (page == null)
            {
                return;
            }

            // If needed to save, save the page.
            if (needSave)
            {
                SavePage(page);
            }

            // Close the page.
            RemovePage(page);
        }

        /// <summary>
        /// Saves the graphic.
        /// </summary>
        /// <param name="graphic">the graphic model</param>
        public void SaveGraphic(GraphicModel graphic)
        {
            IBaseEditor editor = FindGraphicEditor(graphic);
            if (editor == null)
            {
                return;
            }

            editor.SaveProgram();
        }
        /// <summary>
        /// Updates the objects depository control for each of the given project's opened pages.
        /// </summary>
        /// <param name="project">the IEC project model</param>
        public void UpdateGraphicsTree(ProjectModel project)
        {
            BaseTabPages allProjectPages = FindAllProjectPages(project, true);

            foreach (var tabPage in allProjectPages)
            {
                // Get the Objects Depository Control
                ObjectsDepositaryControl odc = GetObjectsDepositaryControl();

                if (odc != null)
                {
                    odc.UpdateGraphicObjectsDepositary();
                }
            }
        }

        private ObjectsDepositaryControl GetObjectsDepositaryControl()
        {
            return auxiliaries.Depositary;
        }

        /// <summary>
        /// Adds the graphic editor as a new tab page.
        /// </summary>
        /// <param name="graphic">the graphic model</param>
        /// <param name="layout">the stored layout of the page</param>
        /// <param name="selectTabPage">tells whether after adding the tab page needed to be selected</param>
        /// <returns>the created page</returns>
        public ComponentTabViewModel AddGraphicEditorPage(GraphicModel graphic, IStorableLayout layout, bool selectTabPage = true)
        {
            // If the layout is not given, open the graphic with the default layout.
            if (layout != null && !string.IsNullOrEmpty(layout.Value))
            {
                return AddGraphicEditorPage(graphic, layout.Value, selectTabPage);
            }

            // Open default layout.
            return AddGraphicEditorPage(graphic, true);
        }

        /// <summary>
        /// Adds the graphic editor as a new tab page.
        /// </summary>
        /// <param name="graphic">the graphic model</param>
        /// <param name="layout">the layout string</param>
        /// <param name="selectTabPage">tells whether after adding the tab page needed to be selected</param>
        /// <returns>the created page</returns>
        public ComponentTabViewModel AddGraphicEditorPage(GraphicModel graphic, string layout, bool selectTabPage = true)
        {
            return AddGraphicEditorPage(graphic, (TabPageLayoutType)ProgrammingLayoutModel.GetSubItemLayout(layout), ProgrammingLayoutModel.GetSubItemMainSplitterDistance(layout), ProgrammingLayoutModel.GetSubItemAuxiliarySplitterDistance(layout), ProgrammingLayoutModel.GetSubItemAuxiliaryTopTabIndex(layout), ProgrammingLayoutModel.GetSubItemAuxiliaryBottomTabIndex(layout), selectTabPage);
        }

        /// <summary>
        /// Adds the graphic editor as a new tab page.
        /// </summary>
        /// <param name="graphic">the graphic model</param>
        /// <param name="layout">the layout of the tabs inside the tab and their layout, see <see cref="TabPageLayoutType"/></param>
        /// <param name="selectTabPage">tells whether after adding the tab page needed to be selected</param>
        /// <param name="mainSplitterDistance">the main tabs (main and auxiliaries) splitters are proportional value the distance between the tabs</param>
        /// <param name="auxiliarySplitterDistance">the auxiliary tabs (top and bottom) splitters are proportional value the distance between the tabs</param>
        /// <param name="auxiliaryTopTabIndex">the index of the top auxiliary tab page</param>
        /// <param name="auxiliaryBottomTabIndex">the index of the bottom auxiliary tab page</param>
        /// <returns>the created page</returns>
        public ComponentTabViewModel AddGraphicEditorPage(GraphicModel graphic, TabPageLayoutType layout, double mainSplitterDistance = 0.75, double auxiliarySplitterDistance = 0.5, int auxiliaryTopTabIndex = 0, int auxiliaryBottomTabIndex = 0, bool selectTabPage = true)
        {
            return this.ViewModel.AddEditor(graphic);
        }

        /// <summary>
        /// Adds the graphic editor as a new tab page.
        /// </summary>
        /// <param name="graphic">the graphic model</param>
        /// <param name="selectTabPage">tells whether after adding the tab page needed to be selected</param>
        /// <returns>the created page</returns>
        public ComponentTabViewModel AddGraphicEditorPage(GraphicModel graphic, bool selectTabPage = true)
        {
            // If there is the programming model layout model and the layout of thie editor, open it in this setting,
            // otherwise open the editor as MainToolWithTwoAuxiliaryTools (desktop).
            if (ProgrammingModel != null && ProgrammingModel.LayoutModel != null)
            {
                // Get the layout model.
                string layout = ProgrammingModel.LayoutModel.GetLayoutParameter(string.Format("{0}.{1}", graphic.Project.Name, graphic.Name));
                if (!string.IsNullOrEmpty(layout))
                {
                    return AddGraphicEditorPage(graphic, layout, selectTabPage);
                }
            }

            return AddGraphicEditorPage(graphic, TabPageLayoutType.MainToolWithTwoAuxiliaryTools, selectTabPage: selectTabPage);
        }

        /// <summary>
        /// Adds graphic editor in quick (one pane tab) mode.
        /// </summary>
        /// <param name="graphicModel">the graphic model</param>
        /// <returns>the page</returns>
        private ComponentTabViewModel AddGraphicEditor(GraphicModel graphicModel)
        {
            this.ViewModel.AddEditor(graphicModel);
            this.ViewModel.Selection.SelectedComponent = graphicModel;

            return null;
        }

        /// <summary>
        /// Adds graphic editor in quick (one pane tab) mode.
        /// </summary>
        /// <param name="graphicModel">the graphic model</param>
        /// <returns>the page</returns>
        private ComponentTabViewModel AddGraphicEditor(GraphicModel graphicModel, IStorableLayout layout)
        {
            // Close the graphic editor page if it is already open
            ComponentTabViewModel graphicPage = FindGraphicPage(graphicModel);
            if (graphicPage != null)
            {
                RemovePage(graphicPage);
            }

            // Add the graphic editor in quick (one pane tab) mode and then remove the temporary layout
            graphicPage = AddGraphicEditorPage(graphicModel, layout);
            graphicModel.Layout = null;

            this.ViewModel.Selection.SelectedComponent = graphicModel;

            return graphicPage;
        }

        #endregion Handling graphics

        #region Handling dictionaries

        /// <summary>
        /// Finds the page with the given project dictionary model.
        /// </summary>
        /// <param name="project">the IEC project model</param>
        /// <returns>the page with the dictionary editor</returns>
        public ComponentTabViewModel FindDictionaryEditorPage(ProjectModel project)
        {
            // Check that the project model is not null.
            if (project == null)
            {
                return null;
            }

            // Find the page.
            return FindByProjectAndType(project, ComponentType.Variables);
        }

        private ComponentTabViewModel FindByProjectAndType(ProjectModel project, ComponentType type)
        {
            foreach (var page in TabPages)
            {
                if (page.Component.Project == project && page.Component.ComponentType == type)
                {
                    return page;
                }
            }
            return null;
        }


        /// <summary>
        /// Closes the dictionary editor.
        /// </summary>
        /// <param name="project">the IEC project model</param>
        public void CloseDictionaryEditorPage(ProjectModel project)
        {
            // Find page, and exit the method if there is no such page.
            ComponentTabViewModel page = FindDictionaryEditorPage(project);
            if (page == null)
            {
                return;
            }

            // Close the page.
            RemovePage(page);
        }

        /// <summary>
        /// Finds the page with the given project data types model.
        /// </summary>
        /// <param name="project">the IEC project model</param>
        /// <returns>the page with the data types editor</returns>
        public ComponentTabViewModel FindDataTypesEditorPage(ProjectModel project)
        {
            // Check that the project model is not null.
            if (project == null)
            {
                return null;
            }

            // Find the page.

            return FindByProjectAndType(project, ComponentType.DataTypes);
        }


        /// <summary>
        /// Closes the Data Types editor.
        /// </summary>
        /// <param name="project">the IEC project model</param>
        public void CloseDataTypesEditorPage(ProjectModel project)
        {
            // Find page, and exit the method if there is no such page.
            ComponentTabViewModel page = FindDataTypesEditorPage(project);
            if (page == null)
            {
                return;
            }

            // Close the page.
            RemovePage(page);
        }

        #endregion

        

        /// <summary>
        /// Adds the dictionary editor as a new tab page.
        /// </summary>
        /// <param name="project">the IEC project model</param>
        /// <param name="selectTabPage">tells whether after adding the tab page needed to be selected</param>
        /// <returns>the created page</returns>
        public ComponentTabViewModel AddDictionaryEditorPage(ProjectModel project, bool selectTabPage = true)
        {
            ComponentModel model = new ComponentModel("Dictionary", project, ComponentType.Variables);

            ComponentTabViewModel page = new ComponentTabViewModel(model);

            this.ViewModel.TabsContainerViewModel.Tabs.Add(page);

            return page;
        }

        /// <summary>                    
        /// Adds the Data Types editor as a new tab page.
        /// </summary>
        /// <param name="project">the IEC project model</param>
        /// <param name="selectTabPage">tells whether after adding the tab page needed to be selected</param>
        /// <returns>the created page</returns>
        public ComponentTabViewModel AddDataTypesEditorPage(ProjectModel project, bool selectTabPage = true)
        {
            ComponentTabViewModel tabPage = new ComponentTabViewModel(ComponentType.DataTypes.ToString(), project, ComponentType.DataTypes);

            this.ViewModel.TabsContainerViewModel.Tabs.Add(tabPage);

            return tabPage;
        }

        #region Global defines

        /// <summary>
        /// Finds the page with the given project global defines model.
        /// </summary>
        /// <param name="project">the IEC project model</param>
        /// <returns>the page with the global defines editor</returns>
        public ComponentTabViewModel FindGlobalDefinesEditorPage(ProjectModel project)
        {
            // Check that the project model is not null.
            if (project == null)
            {
                return null;
            }

            // Find the page.
            return FindByProjectAndType(project, ComponentType.GlobalDefines);
        }

        /// <summary>
        /// Closes the Global Defines editor.
        /// </summary>
        /// <param name="project">the IEC project model</param>
        public void CloseGlobalDefinesEditorPage(ProjectModel project)
        {
            // Find page, and exit the method if there is no such page.
            ComponentTabViewModel page = FindGlobalDefinesEditorPage(project);
            if (page == null)
            {
                return;
            }

            // Close the page.
            RemovePage(page);
        }

        /// <summary>
        /// Finds the editor of the given global defines page.
        /// </summary>
        /// <param name="project">the IEC project model</param>
        /// <returns>the found editor</returns>
        public IBaseEditor FindGlobalDefinesEditor(ProjectModel project)
        {
            // Find page.
            ComponentTabViewModel page = FindGlobalDefinesEditorPage(project);

            // Return the page editor.
            return GetEditor(page);
        }

        /// <summary>
        /// Saves the project Global Defines.
        /// </summary>
        /// <param name="project">the IEC project model</param>
        public void SaveGlobalDefines(ProjectModel project)
        {
            IBaseEditor editor = FindGlobalDefinesEditor(project);
            if (editor == null)
            {
                return;
            }

            editor.SaveProgram();
        }

        /// <summary>
        /// Adds the global defines editor as a new tab page.
        /// </summary>
        /// <param name="project">the IEC project model</param>
        /// <param name="selectTabPage">tells whether after adding the tab page needed to be selected</param>
        /// <returns>the created page</returns>
        public ComponentTabViewModel AddGlobalDefinesEditorPage(ProjectModel project, bool selectTabPage = true)
        {
            ComponentModel model = new ComponentModel(ComponentType.GlobalDefines.ToString(), project, ComponentType.GlobalDefines);

            ComponentTabViewModel page = new ComponentTabViewModel(model);

            this.ViewModel.TabsContainerViewModel.Tabs.Add(page);

            return page;
        }

        #endregion Global defines

        #region Profiles

        /// <summary>
        /// Finds the page with the given project profiles model.
        /// </summary>
        /// <param name="project">the IEC project model</param>
        /// <returns>the page with the profiles editor</returns>
        public ComponentTabViewModel FindProfilesEditorPage(ProjectModel project)
        {
            // Check that the project model is not null.
            if (project == null)
            {
                return null;
            }

            // Find the page.
            return FindByProjectAndType(project, ComponentType.Profiles);
        }

        /// <summary>
        /// Closes the profiles editor.
        /// </summary>
        /// <param name="project">the IEC project model</param>
        public void CloseProfilesEditorPage(ProjectModel project)
        {
            // Find page, and exit the method if there is no such page.
            ComponentTabViewModel page = FindProfilesEditorPage(project);
            if (page == null)
            {
                return;
            }

            // Close the page.
            RemovePage(page);
        }

        public ComponentTabViewModel AddProfilesEditorPage(ProjectModel project, TabPageLayoutType layout, double mainSplitterDistance = 0.75, double auxiliarySplitterDistance = 0.5, int auxiliaryTopTabIndex = 0, int auxiliaryBottomTabIndex = 0, bool selectTabPage = true)
        {
            ComponentModel model = new ComponentModel(ComponentType.Profiles.ToString(), project, ComponentType.Profiles) { LayoutType = AuxiliariesLayoutType.ShowFirst };
            ComponentTabViewModel page = new ComponentTabViewModel(model);

            this.ViewModel.TabsContainerViewModel.Tabs.Add(page);

            return page;
        }

        /// <summary>
        /// Adds the profiles editor as a new tab page.
        /// </summary>
        /// <param name="project">the IEC project model</param>
        /// <param name="layout">the layout string</param>
        /// <param name="selectTabPage">tells whether after adding the tab page needed to be selected</param>
        /// <returns>the created page</returns>
        public ComponentTabViewModel AddProfilesEditorPage(ProjectModel project, string layout, bool selectTabPage = true)
        {
            return AddProfilesEditorPage(project, (TabPageLayoutType)ProgrammingLayoutModel.GetSubItemLayout(layout), ProgrammingLayoutModel.GetSubItemMainSplitterDistance(layout), ProgrammingLayoutModel.GetSubItemAuxiliarySplitterDistance(layout), ProgrammingLayoutModel.GetSubItemAuxiliaryTopTabIndex(layout), ProgrammingLayoutModel.GetSubItemAuxiliaryBottomTabIndex(layout), selectTabPage);
        }

        /// <summary>
        /// Adds the profiles editor as a new tab page.
        /// </summary>
        /// <param name="project">the IEC project model</param>
        public ComponentTabViewModel AddProfilesEditorPage(ProjectModel project, bool selectTabPage = true)
        {
            if (ProgrammingModel != null && ProgrammingModel.LayoutModel != null)
            {
                // Get the layout model.
                string layout = ProgrammingModel.LayoutModel.GetLayoutParameter(string.Format("{0}.{1}", project.Name, "@Profiles"));
                if (!string.IsNullOrEmpty(layout))
                {
                    return AddProfilesEditorPage(project, layout, selectTabPage);
                }
            }

            return AddProfilesEditorPage(project, TabPageLayoutType.MainToolWithTopAuxiliaryTool, selectTabPage: selectTabPage);
        }

        /// <summary>
        /// Refreshes all the profiles editors (all the profiles in each of them).
        /// </summary>
        public void RefreshAllProfilesEditors()
        {
            // Refresh the profiles
            foreach (var page in TabPages)
            {
                if (page.Component.ComponentType == ComponentType.Profiles)
                {
                    page.Component.Project.ParseProfiles(true);

                    // Find the page.
                    TabItem tabPage = tabcontrol.ItemContainerGenerator.ContainerFromItem(page) as TabItem;
                    if (tabPage == null)
                    {
                        continue;
                    }

                    // Access the profiles editor view model and update the profiles.
                    ProfilesEditorView profilesEditorView = tabPage.Content as ProfilesEditorView;
                    if (profilesEditorView == null)
                    {
                        continue;
                    }

                    profilesEditorView.ViewModel.RefreshProfiles();

                    // Reselect selected profile or variable 
                    string selectedProfile = profilesEditorView.ViewModel.ProfilesTreeGrid.SelectedProfile != null ?
                        profilesEditorView.ViewModel.ProfilesTreeGrid.SelectedProfile.Name : string.Empty;
                    string selectedVariable = profilesEditorView.ViewModel.ProfilesTreeGrid.SelectedVariable != null ?
                        profilesEditorView.ViewModel.ProfilesTreeGrid.SelectedVariable.Name : string.Empty;

                    if (!string.IsNullOrEmpty(selectedProfile))
                    {
                        profilesEditorView.ViewModel.SelectProfile(selectedProfile);
                    }
                    else if (!string.IsNullOrEmpty(selectedVariable))
                    {
                        profilesEditorView.ViewModel.SelectProfileVariable(selectedProfile, selectedVariable);
                    }
                    else
                    {
                        profilesEditorView.ViewModel.SelectFirstProfile();
                    }
                }
            }
        }

        #endregion Profiles

        #region Handling pages

        /// <summary>
        /// This method closes the opened pages when the project is about to be closed. Saves the pages that didn't selected to
        /// be reopened when the project opened again.
        /// </summary>
        /// <param name="project">the closed project</param>
        public void TemporaryCloseAllProjectPages(ProjectModel project)
        {
            // Save the temporary closed pages of the project
            SaveTemporaryClosedSelection(project);
            SaveAndTemporaryClosePages(project);
        }

        /// <summary>
        /// Saves and the opened pages of the given project.
        /// </summary>
        /// <param name="project">the closed project</param>
        private void SaveAndTemporaryClosePages(ProjectModel project)
        {
            // Initialize the page's models list
            temporaryClosedTabPages = new TemporaryClosedTabPages();

            // Find all the project pages
            BaseTabPages allProjectPages = FindAllProjectPages(project, true);

            // Go through the pages
            foreach (var tabPage in allProjectPages)
            {
                // If the editor is already removed, save only the type
                IBaseEditor editor = GetEditor(tabPage.Value);
                if (editor != null)
                {
                    // Save the model to preserve the the latest changes in the editor, if any.
                    editor.SaveProgram();

                    // Save the page editor's type and page's layout, if any
                    if (editor.InnerModel is ProgramModel)
                    {
                        // If the program editor tab was not saved yet, save it
                        ProgramModel program = editor.InnerModel as ProgramModel;
                        if (!temporaryClosedTabPages.ContainsKey(program.Name))
                        {
                            temporaryClosedTabPages.Add(program.Name, tabPage.Value.GetType());

                            // Save the model and save the settings image
                            IStorableLayout storableLayout = tabPage.Value as IStorableLayout;
                            if (storableLayout != null)
                            {
                                program.Layout = new BaseStorableLayout(storableLayout);
                            }
                        }
                    }
                    else if (editor.InnerModel is GraphicModel)
                    {
                        GraphicModel graphic = editor.InnerModel as GraphicModel;
                        if (!temporaryClosedTabPages.ContainsKey(graphic.Name))
                        {
                            temporaryClosedTabPages.Add(graphic.Name, tabPage.Value.GetType());

                            // Save the model and save the settings image
                            IStorableLayout storableLayout = tabPage.Value as IStorableLayout;
                            if (storableLayout != null)
                            {
                                graphic.Layout = new BaseStorableLayout(storableLayout);
                            }
                        }
                    }
                }
                else
                {
                    // Save only the type
                    Type type = tabPage.Value.GetType();
                    if (!temporaryClosedTabPages.ContainsKey(type.Name))
                    {
                        temporaryClosedTabPages.Add(type.Name, type);
                    }
                }

                // Close the tab page without saving (the program editor was saved separately before this for Gmas IDE but previously it wasn't saved for any IDE)
                RemovePage(tabPage.Value);
            }
        }

        /// <summary>
        /// Saves the selected model, if any.
        /// </summary>
        /// <param name="project">the closing project</param>
        private void SaveTemporaryClosedSelection(ProjectModel project)
        {
            // Save the selected tab page's type and the selected model, if any
            if (SelectedPage != null)
            {
                temporarySelectedPageType = SelectedPage.GetType();

                // If the project is the page's project, remember to open it as the prior selected model.
                temporarySelectedProject = SelectedProject == project ? null : SelectedProject;

                if (SelectedPage.Component.ComponentType == ComponentType.Variables ||
                    SelectedPage.Component.ComponentType == ComponentType.DataTypes ||
                    SelectedPage.Component.ComponentType == ComponentType.GlobalDefines ||
                    SelectedPage.Component.ComponentType == ComponentType.Profiles)
                {
                    temporarySelectedModel = string.Empty;
                }
                else
                {
                    if (SelectedModel != null)
                    {
                        if (SelectedModel is ProgramModel)
                        {
                            temporarySelectedModel = (SelectedModel as ProgramModel).Name;
                        }
                        else if (SelectedModel is GraphicModel)
                        {
                            temporarySelectedModel = (SelectedModel as GraphicModel).NameWithoutExtension;
                        }
                        else
                        {
                            temporarySelectedModel = string.Empty;
                        }
                    }
                    else
                    {
                        temporarySelectedModel = string.Empty;
                    }
                }
            }
            else
            {
                temporarySelectedPageType = null;
                temporarySelectedProject = null;
                temporarySelectedModel = string.Empty;
            }
        }

        /// <summary>
        /// This method fully reopens the project pages that were saved when the project was closed.
        /// </summary>
        /// <param name="project">the opened project</param>
        public void RestoreTemporaryClosedProjectPages(ProjectModel project)
        {
            // If no project pages in the file, exit the function, and clean temporary data if exists.
            if (temporaryClosedTabPages == null || temporaryClosedTabPages.Count == 0)
            {
                ClearTemporaryPagesData(false);
                return;
            }

            // Check the project existence, if it exists, open all of its pages, and try to open the last selected page, otherwise, open the first project page
            RestoreTemporaryClosedPages(project);
            RestoreTemporaryClosedSelection(project);

            // Clear all the data
            ClearTemporaryPagesData(true);
        }

        /// <summary>
        /// Clears the data of temporary pages.
        /// </summary>
        /// <param name="clearPages">tells whether also clear the pages, or only the selection data</param>
        private void ClearTemporaryPagesData(bool clearPages)
        {
            if (clearPages)
            {
                temporaryClosedTabPages.Clear();
            }
            temporarySelectedPageType = null;
            temporarySelectedProject = null;
            temporarySelectedModel = string.Empty;           
        }


        #endregion Handling pages

        #endregion Methods
    }
}
