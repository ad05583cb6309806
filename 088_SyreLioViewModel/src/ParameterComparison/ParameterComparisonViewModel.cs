/*
 * Backs a parameter comparison tool. It holds the left and right file paths, the file type, the
 * difference filter and the selected comparison row. The comparison and the filtering are done by
 * FilterCommand and CompareCommand, taken from the actions repository and run on the model. The
 * previous-difference and next-difference commands move SelectedCompare through
 * Model.ComparationDisplay, stopping only on rows marked DataIsDifferent. Most properties read
 * from or write to Model directly, so Model must be set before they are used. On activation, the
 * tool's settings are found or created in the application settings under the model's ID.
 */
using System;
using System.ComponentModel;
using System.Linq;
using SyreLio.Controller.Action;
using SyreLio.Core.Model;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.ViewModel;
using SyreLio.Settings.Model;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Tools.Action;
using SyreLio.Tools.Model;
using GalaSoft.MvvmLight.Command;

namespace SyreLio.View.Model.ParameterComparison
{
    public class ParameterComparisonViewModel : INotifyPropertyChanged
    {
        #region Fields

        private ParametersComparisonModel _model;
        private FilterType _selectedFilter;
        /// <summary>
        /// Each change is also written, with environment variables expanded, into the settings'
        /// LoadSavePath.
        /// </summary>
        private string _initialDirectory;
        /// <summary>
        /// A null value means no row is selected. In that case the navigation commands search from
        /// the start or the end of the list.
        /// </summary>
        private Compare _selectedCompare;

        #endregion

        public ParameterComparisonViewModel()
        {
            PrevDiffCommand = new RelayCommand(PrevDiffExecute, PrevDiffCanExecute);
            NextDiffCommand = new RelayCommand(NextDiffertenExecute, NextDifferentCanExecute);
            CompareCommand = new RelayCommand(CompareExecute, CompareCanExecute);
        }

        #region Properties

        /// <summary>
        /// Assigning a model with filters also selects the first filter. Through SelectedFilter,
        /// that runs FilterCommand on the new model straight away.
        /// </summary>
        public ParametersComparisonModel Model
        {
            get { return _model; }
            set
            {
                if (_model != null)
                {
                    Model.ActiveChanged -= model_ActiveChanged;
                }

                _model = value;

                if (_model != null)
                {
                    _model.ActiveChanged += model_ActiveChanged;
                }

                if (Model != null && Model.FilterTypeList != null && Model.FilterTypeList.Count > 0)
                {
                    SelectedFilter = Model.FilterTypeList[0];
                }

                OnPropertyChanged("Model");
            }
        }

        public IToolModel ToolModel
        {
            get { return Model; }
            // Any tool model that is not a ParametersComparisonModel sets Model to null.
            set { Model = value as ParametersComparisonModel; }
        }

        /// <summary>
        /// One of a pair with IsSimpliqFiles. Setting false changes nothing, and the file type is
        /// switched only by the property that is set true.
        /// </summary>
        public bool IsGoldFiles
        {
            get { return Model.SelectedFileType == FileType.Gold; }
            set
            {
                OnPropertyChanged("IsGoldFiles");
                if (value)
                {
                    Model.SelectedFileType = FileType.Gold;
                }
            }
        }

        public bool IsSimpliqFiles
        {
            get { return Model.SelectedFileType == FileType.Simpllq; }
            set
            {
                OnPropertyChanged("IsSimpliqFiles");
                if (value)
                {
                    Model.SelectedFileType = FileType.Simpllq;
                }
            }
        }

        public FilterType SelectedFilter
        {
            get { return _selectedFilter; }
            set
            {
                _selectedFilter = value;
                OnPropertyChanged("SelectedFilter");

                // The model's display filter is updated before FilterCommand runs, so the filtered
                // list uses the new choice.
                Model.DifferenceTypeDisplay = _selectedFilter.DifferenceFilter;
                (ActionsRepository.Instance.GetIAction(typeof(FilterCommand)) as FilterCommand).Execute(Model);
            }
        }

        public string LeftFileName
        {
            get { return Model.LeftFileLocation; }
            set
            {
                Model.LeftFileLocation = value;
                // Keeps everything up to and including the last backslash: "C:\Data\a.xml" gives
                // "C:\Data\". A path with no backslash gives an empty string, since LastIndexOf
                // returns -1.
                InitialDirectory = value.Substring(0, value.LastIndexOf('\\') + 1);
                OnPropertyChanged("LeftFileName");
            }
        }

        public string RightFileName
        {
            get { return Model.RightFileLocation; }
            set
            {
                Model.RightFileLocation = value;
                InitialDirectory = value.Substring(0, value.LastIndexOf('\\') + 1);
                OnPropertyChanged("RightFileName");
            }
        }

        public string InitialDirectory
        {
            get { return _initialDirectory; }
            set
            {
                _initialDirectory = value;
                OnPropertyChanged("InitialDirectory");
                Model.SettingsModel.LoadSavePath = Environment.ExpandEnvironmentVariables(value);
            }
        }

        public Compare SelectedCompare
        {
            get { return _selectedCompare; }
            set
            {
                _selectedCompare = value;
                OnPropertyChanged("SelectedCompare");
            }
        }

        public RelayCommand NextDiffCommand { get; set; }
        public RelayCommand PrevDiffCommand { get; set; }
        public RelayCommand CompareCommand { get; set; }

        #endregion
        #region Notify Property Changed

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// With nothing selected, this is true if any row differs. Otherwise it needs a differing
        /// row before the selected one.
        /// </summary>
        public bool PrevDiffCanExecute()
        {
            if (Model == null || Model.ComparationDisplay == null) return false;
            if (SelectedCompare == null)
                return Model.ComparationDisplay.Where(c => c.Different == Difference.DataIsDifferent).LastOrDefault() != null;

            // If SelectedCompare is not in the list, IndexOf returns -1 and Take(-1) yields no
            // rows, so the result is false.
            var list = Model.ComparationDisplay.Take(Model.ComparationDisplay.IndexOf(SelectedCompare));
            return list.Where(c => c.Different == Difference.DataIsDifferent).LastOrDefault() != null;
        }

        /// <summary>
        /// Last() throws when no differing row matches. PrevDiffCanExecute tests the same
        /// condition.
        /// </summary>
        public void PrevDiffExecute()
        {
            var selectedIndex = Model.ComparationDisplay.IndexOf(SelectedCompare);

            if (selectedIndex == -1)
            {
                SelectedCompare = Model.ComparationDisplay.Where(c => c.Different == Difference.DataIsDifferent).Last();
            }
            else
            {
                var list = Model.ComparationDisplay.Take(selectedIndex);
                SelectedCompare = list.Where(c => c.Different == Difference.DataIsDifferent).Last();
            }
        }

        public void NextDiffertenExecute()
        {
            var selectedIndex = Model.ComparationDisplay.IndexOf(SelectedCompare);

            // Skips the selected row and everything before it. For rows [same, diff, same, diff]
            // with index 1 selected, Skip(2) leaves the diff at index 3. With no selection,
            // IndexOf gives -1 and Skip(0) searches the whole list.
            var list = Model.ComparationDisplay.Skip(selectedIndex + 1);
            SelectedCompare = list.Where(c => c.Different == Difference.DataIsDifferent).First();
        }

        public bool NextDifferentCanExecute()
        {
            if (Model == null || Model.ComparationDisplay == null) return false;
            if (SelectedCompare == null)
                return Model.ComparationDisplay.Where(c => c.Different == Difference.DataIsDifferent).FirstOrDefault() != null;

            var list = Model.ComparationDisplay.Skip(Model.ComparationDisplay.IndexOf(SelectedCompare) + 1);
            return list.Where(c => c.Different == Difference.DataIsDifferent).FirstOrDefault() != null;
        }

        /// <summary>
        /// Compare is enabled only when both file paths are non-empty.
        /// </summary>
        private bool CompareCanExecute()
        {
            return !String.IsNullOrEmpty(LeftFileName) && !String.IsNullOrEmpty(RightFileName);
        }

        private void CompareExecute()
        {
            (ActionsRepository.Instance.GetIAction(typeof(CompareCommand)) as CompareCommand).Execute(Model);
        }

        public void SetRightFileName(string fileName)
        {
            RightFileName = fileName;
        }

        public void SetLeftFileName(string fileName)
        {
            LeftFileName = fileName;
        }

        /// <summary>
        /// On activation, the settings come from the model's own settings if set, else from the
        /// application settings under Model.ID. Failing both, new settings are created with the
        /// drive parameters folder as LoadSavePath and stored under that ID. InitialDirectory is
        /// refreshed on deactivation as well.
        /// </summary>
        private void model_ActiveChanged(object sender, EventArgs e)
        {
            if (Model.Active)
            {
                var settings = EASApplicationContext.Instance.CurrentSettingsModel;

                if (Model.SettingsModel == null && settings.ToolSettings.ContainsKey(Model.ID))
                {
                    Model.SettingsModel = settings.ToolSettings[Model.ID];
                }

                if (Model.SettingsModel == null)
                {
                    Model.SettingsModel = new ParameterComparisonToolSettingsModel();
                    Model.SettingsModel.LoadSavePath = settings.UserFilesSettings.DriveParametersFolder;
                    settings.ToolSettings[Model.ID] = Model.SettingsModel;
                }
            }
            InitialDirectory = Model.SettingsModel.LoadSavePath;
        }

        #endregion
    }
}
