/*
 * Connects a tuner tool model to a page tree and four relay commands (apply, revert, last error,
 * download), and builds that page tree. The constructor creates the commands and subscribes to
 * communication events. RegisterModelEvents then hooks the model's target, page, can-apply and
 * can-revert events, and each of those handlers only re-queries command states. Apply, revert and
 * download each set AllFocused on and off, then run a command fetched from CommandRepository.
 * InitPages fills the model's Pages with a four-page tree when the model ID is
 * "SimpleTuningToolModel" and a twelve-page tree otherwise, grouping related pages under
 * non-navigable parent nodes.
 */
using System;
using System.Collections.Generic;
using SyreLio.Core.UI.WPF.TreeWithPages;
using SyreLio.Core.UI.WPF;
using SyreLio.Core.Controls;
using GalaSoft.MvvmLight.Command;
using SyreLio.Tuner.Model;
using SyreLio.Core.Base.Prism;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Target.Model;
using SyreLio.Target.Model.UserUnits;
using Microsoft.Practices.Prism.Events;
using SyreLio.Tuner.Model.UserUnits;
using SyreLio.Tuner.Model.Gantry;
using SyreLio.Tuner.Model.Velocity_Position;
using SyreLio.Tuner.Command;
using SyreLio.Tools.Model;
using SyreLio.Core.UI;
using System.Windows.Interop;
using System.Windows;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Controller.Command;

namespace SyreLio.Tuner.ViewModel
{
    /// <summary>
    /// Page selection flows both ways: NotifyPageChanged pushes the tree's CurrentPage into the
    /// model, and the model's CurrentPageChangeEvent comes back here only to refresh command
    /// states.
    /// </summary>
    public class TunerToolVM : TreeWithPagesVMBase, ITunerToolModelAggregator
    {
        /// <summary>
        /// InitCommands runs before the subscription, so every handler that raises
        /// CanExecuteChanged finds its command already created.
        /// </summary>
        public TunerToolVM()
        {
            InitCommands();
            // ThreadOption.UIThread makes Prism deliver the event on the UI thread, where the WPF
            // controls bound to cmdDownload live.
            Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(ConnectionChanged, ThreadOption.UIThread);
        }

        /// <summary>
        /// Null when ToolModel is unset or is not a TunerToolModel; the CanCmd methods treat that
        /// as disabled.
        /// </summary>
        public TunerToolModel TunerToolModel
        {
            get
            {
                return ToolModel as TunerToolModel;
            }
        }

        /// <summary>
        /// Call after ToolModel is set; with no tuner model nothing is attached. Pair it with
        /// UnregisterModelEvents before replacing the model, or the old model keeps invoking these
        /// handlers.
        /// </summary>
        public void RegisterModelEvents()
        {
            if (TunerToolModel != null)
            {
                TunerToolModel.SelectedTargetChanged += ToolModel_SelectedTargetChanged;
                TunerToolModel.CurrentPageChangeEvent += ToolModel_CurrentPageChanged;
                TunerToolModel.CanApplyChangedEvent += CanApplyChanged;
                TunerToolModel.CanRevertChangedEvent += CanRevertChanged;
            }
        }

        public void UnregisterModelEvents()
        {
            if (TunerToolModel != null)
            {
                TunerToolModel.SelectedTargetChanged -= ToolModel_SelectedTargetChanged;
                TunerToolModel.CurrentPageChangeEvent -= ToolModel_CurrentPageChanged;
                TunerToolModel.CanApplyChangedEvent -= CanApplyChanged;
                TunerToolModel.CanRevertChangedEvent -= CanRevertChanged;
            }
        }

        /// <summary>
        /// Writes only when the values differ, so a page change the model itself raised does not
        /// set the same page on the model again.
        /// </summary>
        protected override void NotifyPageChanged()
        {
            if (TunerToolModel != null && TunerToolModel.CurrentPage != CurrentPage)
            {
                TunerToolModel.CurrentPage = CurrentPage;

            }
        }

        /// <summary>
        /// Refreshes all commands, then moves the PropertyChanged subscription from the old target
        /// to the new one. The new target is read from ToolModel.SelectedTarget rather than from
        /// the event args. Only SingleAxisTargetModel targets are tracked, so other target types
        /// get no TuningInProgress updates.
        /// </summary>
        private void ToolModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            UpdateComandsState();

            SingleAxisTargetModel oldTarget = eventArgs.OldTarget as SingleAxisTargetModel;
            if (oldTarget != null)
            {
                oldTarget.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(SelectedTarget_PropertyChanged);
            }

            SingleAxisTargetModel newTarget = ToolModel.SelectedTarget as SingleAxisTargetModel;
            if (newTarget != null)
            {
                newTarget.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(SelectedTarget_PropertyChanged);
            }
        }

        /// <summary>
        /// Only TuningInProgress is handled because it is the only target property CanCmdDownload
        /// reads that can change without a communication event; Connected changes arrive through
        /// ConnectionChanged.
        /// </summary>
        private void SelectedTarget_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "TuningInProgress")
            {
                cmdDownload.RaiseCanExecuteChanged();
            }
        }

        private void ToolModel_CurrentPageChanged(object sender, EventArgs args)
        {
            UpdateComandsState();
        }

        /// <summary>
        /// Events for any target other than the currently selected one are ignored, compared by
        /// reference, so background connections do not re-query Download.
        /// </summary>
        private void ConnectionChanged(CommunicationEventData data)
        {
            if (data.TargetModel != null && TunerToolModel != null && data.TargetModel == TunerToolModel.SelectedTarget)
            {
                cmdDownload.RaiseCanExecuteChanged();
            }
        }

        private void CanApplyChanged(object sender, EventArgs args)
        {
            cmdApplay.RaiseCanExecuteChanged();
        }

        private void CanRevertChanged(object sender, EventArgs args)
        {
            cmdRevert.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Null when there is no tuner model; otherwise the model's own EnabledPages list.
        /// </summary>
        public IList<IPageModel> EnabledPages
        {
            get
            {
                if (TunerToolModel != null)
                {
                    TunerToolModel tunerModel = TunerToolModel;
                    if (tunerModel != null)
                    {
                        return tunerModel.EnabledPages;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Created once in InitCommands and bound by the view; each pairs an OnCmd action with a
        /// CanCmd predicate below.
        /// </summary>
        public RelayCommand cmdApplay { get; set; }
        public RelayCommand cmdRevert { get; set; }
        public RelayCommand cmdLastError { get; set; }
        public RelayCommand cmdDownload { get; set; }        

        private void InitCommands()
        {
            cmdApplay = new RelayCommand(new Action(OnCmdApply), new Func<bool>(CanCmdApplay));
            cmdRevert = new RelayCommand(new Action(OnCmdRevert), new Func<bool>(CanCmdRevert));
            cmdLastError = new RelayCommand(new Action(OnCmdLastError), new Func<bool>(CanCmdLastError));
            cmdDownload = new RelayCommand(new Action(OnCmdDownload), new Func<bool>(CanCmdDownload));
        }

        /// <summary>
        /// Makes WPF call every CanCmd predicate again; called after each model event that can
        /// change any of them and after each command finishes.
        /// </summary>
        private void UpdateComandsState()
        {
            cmdApplay.RaiseCanExecuteChanged();
            cmdRevert.RaiseCanExecuteChanged();
            cmdLastError.RaiseCanExecuteChanged();
            cmdDownload.RaiseCanExecuteChanged();
        }

        #region cmdApplay handlers

        /// <summary>
        /// AllFocused is set and then cleared before the repository command runs, so whatever the
        /// model does on that change has happened before TunerApplyCommand reads it; the flag ends
        /// false. If the repository has no such command, nothing runs, but command states are still
        /// refreshed.
        /// </summary>
        private void OnCmdApply()
        {
            TunerToolModel.AllFocused = true;
            TunerToolModel.AllFocused = false;
            var command = CommandRepository.Instance.GetCommand("TunerApplyCommand");
            if (command != null)
            {
                command.Execute(TunerToolModel);
            }

            UpdateComandsState();
        }

        /// <summary>
        /// Mirrors the model's CanApply; the model's CanApplyChangedEvent triggers the re-query
        /// through CanApplyChanged.
        /// </summary>
        private bool CanCmdApplay()
        {
            if (TunerToolModel != null)
            {
                return TunerToolModel.CanApply;
            }

            return false;
        }

        #endregion

        #region cmdRevert handlers

        /// <summary>
        /// Same sequence as apply, with TunerRevertCommand.
        /// </summary>
        private void OnCmdRevert()
        {
            TunerToolModel.AllFocused = true;
            TunerToolModel.AllFocused = false;
            var command = CommandRepository.Instance.GetCommand("TunerRevertCommand");
            if (command != null)
            {
                command.Execute(TunerToolModel);
            }

            UpdateComandsState();
        }

        /// <summary>
        /// Mirrors the model's CanRevert, re-queried when CanRevertChangedEvent fires.
        /// </summary>
        private bool CanCmdRevert()
        {
            if (TunerToolModel != null)
            {
                return TunerToolModel.CanRevert;
            }

            return false;
        }

        #endregion

        #region cmdLastError handlers

        /// <summary>
        /// Builds the dialog's message list from two sources, both filtered to the current page.
        /// The first is the target's failed parameters keyed by the page's failed names; the second
        /// is the page's own invalid properties keyed by its invalid names. For example,
        /// FailedParamsNames {"KP": "out of range"} with page failed names {"KP", "KI"} yields "KP:
        /// out of range", and KI is dropped. The dialog opens even when the list is empty.
        /// </summary>
        private void OnCmdLastError()
        {
            List<string> errors = new List<string>();
            Dictionary<string, string> pagesParamsWithError = null;
            TunerToolModel tuner = TunerToolModel;
            if (tuner != null && tuner.TargetParamsModel != null)
            {
                pagesParamsWithError = tuner.TargetParamsModel.FailedParamsNames;
            }

            // Without target failure data nothing is collected, not even the page's own invalid
            // properties.
            if (tuner.CurrentPage != null && pagesParamsWithError != null)
            {
                TunerPageModel currentPage = tuner.CurrentPage as TunerPageModel;
                errors.AddRange(GetCurrentPageErrors(pagesParamsWithError, currentPage.FailedParamsNames));
                errors.AddRange(GetCurrentPageErrors(currentPage.InvalidProperties, currentPage.InvalidParamsNames));
            }
            

            CurrentPageErrorsDialog dlg = new CurrentPageErrorsDialog();
            dlg.Errors = errors;
            // Setting the native owner to the main window's handle keeps the modal dialog above
            // the main window, which has no WPF owner reference here.
            System.IntPtr mainWinHandle = new WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;
            WindowInteropHelper dialogOwner = new WindowInteropHelper(dlg);
            dialogOwner.Owner = mainWinHandle;
            dlg.ShowDialog();

            // Runs after ShowDialog returns, once the dialog has closed.
            UpdateComandsState();
        }

        /// <summary>
        /// Looks the command up by type rather than by name and passes ToolModel itself. No
        /// explicit refresh follows; Download's state is driven by TuningInProgress and connection
        /// events instead.
        /// </summary>
        private void OnCmdDownload()
        {
            TunerToolModel.AllFocused = true;
            TunerToolModel.AllFocused = false;
            var command = CommandRepository.Instance.GetCommand(typeof(DownloadPageCommand));
            if (command != null)
            {
                command.Execute(ToolModel);
            }
        }

        /// <summary>
        /// Enabled only when all hold: the selected target is a SingleAxisTargetModel that is
        /// Connected and not TuningInProgress, and the base CurrentPage is a ParametersPageModel
        /// with at least one parameter name. A connected idle target on a page with an empty
        /// ParamsNames list gives false.
        /// </summary>
        private bool CanCmdDownload()
        {
            SingleAxisTargetModel target = (ToolModel as IToolModel).SelectedTarget as SingleAxisTargetModel;
            ParametersPageModel currentPage = CurrentPage as ParametersPageModel;
            bool retVal = (target != null) && target.Connected && (!target.TuningInProgress) && (currentPage != null) && (currentPage.ParamsNames != null) && (currentPage.ParamsNames.Count > 0);
            return retVal;
        }

        /// <summary>
        /// Enumerates the name set and keeps only names that also have a message in the dictionary,
        /// formatting each as name, colon, two spaces and message. Output order follows HashSet
        /// enumeration, and an empty set gives an empty list. Both arguments must be non-null.
        /// </summary>
        public List<string> GetCurrentPageErrors(Dictionary<string, string> errorParamsNamesDic, HashSet<string> errorParamsNames)
        {
            List<string> errors = new List<string>();
            foreach (string paramName in errorParamsNames)
            {
                if (errorParamsNamesDic.ContainsKey(paramName))
                {
                    errors.Add(paramName + ":  " + errorParamsNamesDic[paramName]);
                }
            }
            return errors;
        }

        /// <summary>
        /// Enabled when the model's current tuner page reports a failed or invalid parameter; a
        /// page that is not a tuner page gives false.
        /// </summary>
        private bool CanCmdLastError()
        {
            if (TunerToolModel != null)
            {
                TunerPageModel currentPage = TunerToolModel.CurrentTunerPage;
                if (currentPage != null)
                {
                    return currentPage.HasFailedParam || currentPage.HasInvalidParam;
                }
            }
            return false;
        }

        #endregion
        
        #region NavigationCommands

        /// <summary>
        /// Moves the tree to the model's next page; setting CurrentPage reaches the model through
        /// NotifyPageChanged, and the command states are then refreshed for the new page.
        /// </summary>
        private void OnCmdNext()
        {
            TunerToolModel toolModel = TunerToolModel;
            CurrentPage = toolModel.GetNextPage();
            UpdateComandsState();
        }

        /// <summary>
        /// Enabled only while the model reports a next page.
        /// </summary>
        private bool CanCmdNext()
        {
            if (TunerToolModel != null)
            {
                return !(TunerToolModel.GetNextPage() == null);
            }
            return false;
        }

        /// <summary>
        /// Mirror of OnCmdNext, using the model's previous page.
        /// </summary>
        private void OnCmdPrev()
        {
            TunerToolModel toolModel = TunerToolModel;
            CurrentPage = toolModel.GetPrevPage();
            UpdateComandsState();
        }

        /// <summary>
        /// Enabled only while the model reports a previous page.
        /// </summary>
        private bool CanCmdPrev()
        {
            if (TunerToolModel != null)
            {
                return !(TunerToolModel.GetPrevPage() == null);
            }
            return false;
        }

        #endregion


        /// <summary>
        /// Builds the page tree and assigns it to the model in one step at the end. Leaf pages take
        /// their parameter names from toolModel.PagesParamNames under the key shown. The simple
        /// model gets four top pages: ApplicationSettings, MotorAndFeedback, AppSettings holding
        /// only Brakes, and AutoTuning. Every other model gets twelve top pages, with grouped pages
        /// under parent nodes.
        /// </summary>
        public void InitPages(TunerToolModel toolModel)
        {
            List<IPageModel> topPages = new List<IPageModel>();

            topPages.Add(new ApplicationConfigPageVM() 
            { 
                Name = "ApplicationSettings", 
                ParamsNames = toolModel.PagesParamNames["ApplicationSettings"] 
            });
            
            List<IPageModel> innerPages;
            innerPages = new List<IPageModel>();
            innerPages.Add(new MotorSettingsPageVM()
            {
                Name = "MotorSettings",
                ParamsNames = toolModel.PagesParamNames["MotorSettings"]
            });
            innerPages.Add(new FeedbackPageVM()
            {
                Name = "FeedbackSettings",
                ParamsNames = toolModel.PagesParamNames["FeedbackSettings"]
            });

            // Motor and feedback pages are shared by both tree variants and are grouped before the
            // branch.
            AddParentPage(topPages, "MotorAndFeedback", innerPages);

            // This one display-units value is handed to every page model below that needs units,
            // so those pages share the same units source.
            DriveDisplayUnitsModel displayUnitsModel = toolModel.GenericModel.DisplayUnitsModel;

            // An exact string match on the model ID selects the reduced tree; any other ID builds
            // the full tree.
            if (toolModel.ID == "SimpleTuningToolModel")
            {
                innerPages = new List<IPageModel>();
                // Brakes is built through AddBrakesPage in both branches, so its page and model
                // are set up identically.
                AddBrakesPage(toolModel, innerPages);
                
                AddParentPage(topPages, "AppSettings", innerPages);
                
                topPages.Add(new AutoTuningPageViewModel()
                {
                    Name = "AutoTuning"
                });
            }

            else
            {
                innerPages = new List<IPageModel>();
                innerPages.Add(new DriveUserUnitsPageVM()
                {
                    Name = "DriveUserUnits",
                    ParamsNames = toolModel.PagesParamNames["DriveUserUnits"]
                });
                innerPages.Add(new DisplayUserUnitsPageVM()
                {
                    Name = "DisplayUserUnits",
                    Model = new DisplayUserUnitsPageModel()
                    {
                        DisplayUnitsModel = displayUnitsModel
                    },

                    ParamsNames = toolModel.PagesParamNames["DisplayUserUnits"]
                });
                AddParentPage(topPages, "UserUnits", innerPages);

                

                innerPages = new List<IPageModel>();

                innerPages.Add(new CurrentLimitsPageVM()
                {
                    Name = "CurrentLimits",
                    ParamsNames = toolModel.PagesParamNames["CurrentLimits"]
                });

                innerPages.Add(new MotionLimitsPageVM()
                {
                    Name = "VelocityAndPositionLimits",
                    Model = new MotionLimitsPageModel()
                    {
                        DisplayUnitsModel = displayUnitsModel
                    },

                    ParamsNames = toolModel.PagesParamNames["VelocityAndPositionLimits"]
                });

                innerPages.Add(new ProtectionsPageVM()
                {
                    Name = "Protections",
                    Model = new ProtectionsPageModel()
                    {
                        DisplayUnitsModel = displayUnitsModel
                    },

                    ParamsNames = toolModel.PagesParamNames["Protections"]
                });

                AddParentPage(topPages, "LimitsAndProtections", innerPages);

                // In the full tree, AppSettings holds Brakes first, then the settling window and
                // inputs and outputs pages.
                innerPages = new List<IPageModel>();        AddBrakesPage(toolModel, innerPages);
                innerPages.Add(new SettlingWindowParametersPageVM()
                {
                    Name = "SettlingWindowParameters",
                    Model = new SettlingWindowParametersPageModel()
                    {
                        DisplayUnitsModel = displayUnitsModel
                    },

                    ParamsNames = toolModel.PagesParamNames["SettlingWindowParameters"]
                });
                innerPages.Add(new InputsAndOutputsPageVM()
                {
                    Name = "InputsAndOutputs",
                    ParamsNames = toolModel.PagesParamNames["InputsAndOutputs"]
                });

                AddParentPage(topPages, "AppSettings", innerPages);

                innerPages = new List<IPageModel>();
                // Pages built without ParamsNames, such as this one, CurrentBodeVerification,
                // VelocityPositionBodeVerification, AutoTuning and Summary, keep whatever their
                // own class sets, which CanCmdDownload checks.
                innerPages.Add(new CurrentIdentificationPageVM()
                {
                    Name = "CurrentIdentification",
                    Model = new CurrentIdentificationPageModel { CurrentIdData = toolModel.GenericModel.CurrentIdentData }
                });
                innerPages.Add(new CurrentDesignPageVM()
                {
                    Name = "CurrentDesign",
                    ParamsNames = toolModel.PagesParamNames["CurrentDesign"]
                });
                innerPages.Add(new CurrentVerificationPageVM()
                {
                    Name = "CurrentVerification",
                    ParamsNames = toolModel.PagesParamNames["CurrentVerification"]
                });
                innerPages.Add(new CurrentBodeVerificationPageVM()
                {
                    Name = "CurrentBodeVerification"
                });
                innerPages.Add(new CurrentMonitorPageVM()
                {
                    Name = "CurrentMonitor",
                    ParamsNames = toolModel.PagesParamNames["CurrentMonitor"]
                });

                AddParentPage(topPages, "CurrentLoop", innerPages);

                topPages.Add(new SensorCalibrationPageVM()
                {
                    Name = "SensorCalibration",
                    Model = new SensorCalibrationPageModel { SensorCalibrationModel = toolModel.GenericModel.SensorCalibrationData },
                    ParamsNames = toolModel.PagesParamNames["SensorCalibration"]
                });
                topPages.Add(new CommutationPageVM()
                {
                    Name = "CommutationPage",
                    ParamsNames = toolModel.PagesParamNames["Commutation"]
                });
                topPages.Add(new StepperClosedLoopPageVM()
                {
                    Name = "StepperClosedLoopPage",
                    ParamsNames = toolModel.PagesParamNames["StepperClosedLoop"]
                });

                innerPages = new List<IPageModel>();
                innerPages.Add(new GantryIdentificationVM()
                {
                    Name = "GantryIdentification",
                    Model = new GantryIdentificationModel()
                    {
                        DisplayUnitsModel = displayUnitsModel
                    },

                    ParamsNames = toolModel.PagesParamNames["GantryIdentification"]
                });
                innerPages.Add(new GantryDesignVM()
                {
                    Name = "GantryDesign",
                    ParamsNames = toolModel.PagesParamNames["GantryDesign"]
                });
                AddParentPage(topPages, "Gantry", innerPages);


                innerPages = new List<IPageModel>();
                // All five velocity and position pages receive the same
                // GenericModel.VelPosDesignData property, so they work from one source of design
                // data. Identification also takes the tracking limits of the velocity
                // identification data.
                innerPages.Add(new VelocityPositionIdentificationVM()
                {
                    Name = "VelocityPositionIdentification",
                    Model = new VelocityPositionIdentificationModel()
                    {
                        FastIdData = toolModel.GenericModel.VelocityIdData,
                        TrackingLimits = toolModel.GenericModel.VelocityIdData.TrackingLimits,
                        VelPosDesignData = toolModel.GenericModel.VelPosDesignData,
                        DisplayUnitsModel = displayUnitsModel
                    },

                    ParamsNames = toolModel.PagesParamNames["VelocityPositionIdentification"]
                });
                innerPages.Add(new VelocityPositionDesignVM()
                {
                    Name = "VelocityPositionDesign",
                    Model = new VelocityPositionDesignModel()
                    {
                        VelPosDesignData = toolModel.GenericModel.VelPosDesignData
                    },

                    ParamsNames = toolModel.PagesParamNames["VelocityPositionDesign"]
                });

                innerPages.Add(new SchedulingPageVM()
                {
                    Name = "Scheduling",
                    Model = new SchedulingPageModel()
                    {
                        VelPosDesignData = toolModel.GenericModel.VelPosDesignData
                    },

                    ParamsNames = toolModel.PagesParamNames["Scheduling"]
                });
                innerPages.Add(new VelocityPositionVerificationVM()
                {
                    Name = "VelocityPositionVerification",
                    Model = new VelocityPositionVerificationModel()
                    {
                        VelPosDesignData = toolModel.GenericModel.VelPosDesignData
                    },

                    ParamsNames = toolModel.PagesParamNames["VelocityPositionVerification"]
                });
                innerPages.Add(new VelocityPositionBodeVerificationVM()
                {
                    Name = "VelocityPositionBodeVerification",
                    Model = new VelocityPositionBodeVerificationModel()
                    {
                        VelPosDesignData = toolModel.GenericModel.VelPosDesignData
                    }
                });

                AddParentPage(topPages, "VelocityPosition", innerPages);

                topPages.Add(new SummaryPageVM()
                {
                    Name = "Summary"
                });
            }

            // The model's Pages is set only after the whole tree is built, so the model never sees
            // a partial list.
            toolModel.Pages = topPages;
        }

        /// <summary>
        /// Adds the Brakes page with its own BrakesPageModel, which reads units from the model's
        /// DisplayUnitsModel.
        /// </summary>
        private void AddBrakesPage(TunerToolModel toolModel, List<IPageModel> innerPages)
        {
            innerPages.Add(new BrakesPageVM() 
            { 
                Name = "Brakes",
                Model = new BrakesPageModel() { DisplayUnitsModel = toolModel.GenericModel.DisplayUnitsModel },
                ParamsNames = toolModel.PagesParamNames["Brakes"]
            }); 
        }

        /// <summary>
        /// Wraps innerPages in a TunerPageModel marked Navigable false, so the group node only
        /// holds its children and is not itself a destination page; the node is appended to the
        /// given top-level list.
        /// </summary>
        private void AddParentPage(List<IPageModel> tunerPages, string name, List<IPageModel> innerPages)
        {
            TunerPageModel page = new TunerPageModel()
            {
                Name = name, 
                Navigable = false, 
                Pages = innerPages
            };

            tunerPages.Add(page);
        }
    }
}
