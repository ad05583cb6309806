/*
 * Lets a dialog edit a private copy of the event receiver's color settings and write it back on
 * save. The constructor clones the receiver's ConfigureColorsModel, then sets SetCategoryColor so
 * that its setter builds ColorTree from either the category or the event color table. Switching
 * that flag or resetting to defaults rebuilds ColorTree from the copy. Nothing reaches the
 * receiver until SaveCommand runs, which swaps the copy in, raises the receiver's color update
 * event and saves.
 */
using System;
using System.ComponentModel;
using Common.Logging;
using SyreLio.GMASEventLogger.Model;
using GalaSoft.MvvmLight.Command;

namespace SyreLio.GMASEventLogger.ViewModel
{
    public class ColorDialogViewModel:INotifyPropertyChanged
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ColorDialogViewModel));

        #region Parameters

        /// <summary>
        /// Working copy edited by the dialog; after a save it is the same object the receiver
        /// holds, so later edits here change the receiver's colors directly.
        /// </summary>
        private ConfigureColorsModel _model;
        private ColorDlgTreeGridModel _colorTree;

        public ConfigureColorsModel Model
        {
            get { return _model; }
            set
            {
                _model = value;
                OnPropertyChanged("Model");
            }
        }

        public ColorDlgTreeGridModel ColorTree
        {
            get { return _colorTree; }
            set
            {
                _colorTree = value;
                OnPropertyChanged("ColorTree");
            }
        }

        public bool SetCategoryColor
        {
            get
            {
                return Model.SetCategoryColor;
            }
            set
            {
                Model.SetCategoryColor = value;
                OnPropertyChanged("SetCategoryColor");
                // A new tree is built on every assignment, even when the value is unchanged: true
                // builds it from CategoryColor, false from EventColor.
                ColorTree = new ColorDlgTreeGridModel(value ? Model.CategoryColor : Model.EventColor);
            }
        }

        #endregion

        #region Command

        public RelayCommand ResetColorsToDefaultCommand { get; set; }
        public RelayCommand SaveCommand { get; set; }

        #endregion

        public ColorDialogViewModel()
        {
            Model = MaestroEventLoggerToolModel.EventReceiver.ColorsModel.Clone() as ConfigureColorsModel;
            // Assigning through the setter rather than the field is what creates the first
            // ColorTree, and it needs Model to be set already.
            SetCategoryColor = Model.SetCategoryColor;
            ResetColorsToDefaultCommand = new RelayCommand(ResetColorsToDefault);
            SaveCommand = new RelayCommand(UpdateParametersInModel);
        }

        /// <summary>
        /// Defaults are applied to the working copy for the current mode only and the tree is
        /// rebuilt from that table; the receiver is untouched until save.
        /// </summary>
        private void ResetColorsToDefault()
        {
            //use default
            if (SetCategoryColor)
            {
                Model.CreateDefaultCategoryColors();
                ColorTree = new ColorDlgTreeGridModel(Model.CategoryColor);
                return;
            }
            Model.CreateDefaultEventColors();
            ColorTree = new ColorDlgTreeGridModel(Model.EventColor);   
        }

        private void UpdateParametersInModel()
        {
            MaestroEventLoggerToolModel.EventReceiver.ColorsModel = Model;
            //Invoke the update event
            MaestroEventLoggerToolModel.EventReceiver.InvokeUpdateColorsEventEvent(new EventArgs());
            MaestroEventLoggerToolModel.EventReceiver.SaveEventLoggerList();
        }
        #region INotify implement

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            // Exceptions from listeners are logged and swallowed, so a handler never makes a
            // property setter fail.
            try
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
                }
            }
            catch (Exception exception)
            {
                Log.Error($"Exception in OnPropertyChanged({name})", exception);
            }
        }

        #endregion
    }
}
