using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Controls;
using System.ComponentModel;
using GalaSoft.MvvmLight.Command;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Collections;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.AutomatedIdentification.Model;
using SyreLio.AutomatedIdentification.ViewModel.Properties;


namespace SyreLio.AutomatedIdentification.ViewModel
{
    /// <summary>
    /// A ViewModel for AddBasePointsDialog
    /// </summary>
    public class AddBasePointsDialogViewModel : INotifyPropertyChanged
    {
        #region Members

        /// <summary>
        /// When used by the StartPosition_DefinitionValueChanged and EndPosition_DefinitionValueChanged
        /// Define stop the recursive messages when used to Update other model 
        /// </summary>
        private bool _busyInCalculate;

        /// <summary>
        /// Three models that used by Start Position, Interval and End Position
        /// </summary>
        private BasePointDefinitionsModel _startPositionDefinitions;
        private BasePointDefinitionsModel _intervalDefinitions;
        private BasePointDefinitionsModel _endPositionDefinitions;
        
        /// <summary>
        /// Holds address bar setting of all available axis
        /// </summary>
        private List<BasePointDefinitionsModel> _basePointDefinitions;

        /// <summary>
        /// Hold the AutomatedIdentificationToolViewModel object
        /// </summary>
        private AutomatedIdentificationToolViewModel _toolViewModel;

        /// <summary>
        /// Hold the number of points to add
        /// </summary>
        private int _numberOfPoints = 1;

        #endregion

        #region Public Members

        /// <summary>
        /// Represent the number of points to add
        /// </summary>
        public int NumberOfPoints
        {
            get { return _numberOfPoints; }
            set
            {
                if (_numberOfPoints != value)
                {
                    _numberOfPoints = value;
                    OnPropertyChanged("NumberOfPoints");
                    // A new count keeps every start position and moves every end position to
                    // match.
                    CalculateEndPositions();
                }

            }
        }

        /// <summary>
        /// Holds address bar setting of all available axis
        /// </summary>
        public List<BasePointDefinitionsModel> BasePointDefinitions
        {
            get { return _basePointDefinitions; }
        }

        /// <summary>
        /// Represent the AutomatedIdentificationToolViewModel object
        /// </summary>
        public AutomatedIdentificationToolViewModel AIToolViewModel
        {
            get { return _toolViewModel; }
            set
            {
                if (_toolViewModel != value)
                {
                    _toolViewModel = value;
                    OnPropertyChanged("AIToolViewModel");
                }
            }

        }

        /// <summary>
        /// Returns an ApplyCommand property which causes the commands to apply the base points
        /// </summary>
        public RelayCommand ApplyCommand { get; private set; }

        #endregion

        #region Constructor

        public AddBasePointsDialogViewModel()
        {
            ApplyCommand = new RelayCommand(ApplyCommandExecute, ApplyCommandCanExecute);
            
            _startPositionDefinitions = new BasePointDefinitionsModel() { DefinitionName = Resources.StartPosition };
            // Start and interval edits recompute the end, and end edits recompute the start, so
            // the interval is never derived.
            _startPositionDefinitions.DefinitionValueChanged += StartPosition_DefinitionValueChanged;
            _intervalDefinitions = new BasePointDefinitionsModel() { DefinitionName = Resources.Interval };
            _intervalDefinitions.DefinitionValueChanged += Interval_DefinitionValueChanged;
            _endPositionDefinitions = new BasePointDefinitionsModel() { DefinitionName = Resources.EndPosition };
            _endPositionDefinitions.DefinitionValueChanged += EndPosition_DefinitionValueChanged;
                       
            // The list holds the same instances that carry the handlers, so edits made through
            // BasePointDefinitions keep the three rows consistent.
            _basePointDefinitions = new List<BasePointDefinitionsModel>() { _startPositionDefinitions, _intervalDefinitions, _endPositionDefinitions };
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// When start position was changed
        /// Calc the end position
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">The adddress bar parameter that had bein changed</param>
        private void StartPosition_DefinitionValueChanged(object sender, DefinitionValueChangedEventArgs e)
        {
            CalculateEndPosition(e.BaseTarget);
        }

        /// <summary>
        /// When interval was changed
        /// Calc the end position
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">The adddress bar parameter that had bein changed</param>
        private void Interval_DefinitionValueChanged(object sender, DefinitionValueChangedEventArgs e)
        {
            CalculateEndPosition(e.BaseTarget);
        }

        /// <summary>
        /// When end position was changed
        /// Calc the start position
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">The adddress bar parameter that had bein changed</param>
        private void EndPosition_DefinitionValueChanged(object sender, DefinitionValueChangedEventArgs e)
        {
            CalculateStartPosition(e.BaseTarget); 
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Calc the _startPositionDefinitions according to _endPositionDefinitions, _intervalDefinitions and number of points to add
        /// </summary>
        /// <param name="baseTarget"></param>
        private void CalculateStartPosition(ExperimentBaseTarget baseTarget) 
        {
            /// If busy do nothing
            if (_busyInCalculate)
                return;

            // Setting the start value raises StartPosition_DefinitionValueChanged, which calls
            // CalculateEndPosition; this flag makes that nested call return at once instead of
            // ping-ponging between start and end.
            _busyInCalculate = true;

            // Using formula for calculate start position
            // Start position = End position - (number of points - 1) * interval
            double startPosition = (double)_endPositionDefinitions.Values[baseTarget].Value;

            // Start and end span NumberOfPoints - 1 intervals; with zero points start is set equal
            // to end. Example: end 10, interval 2, 5 points gives start 10 - 4 * 2 = 2.
            if (NumberOfPoints != 0) 
            {
                startPosition -= (NumberOfPoints - 1) * _intervalDefinitions.Values[baseTarget].Value.Value;
            }

            _startPositionDefinitions.Values[baseTarget].Value = startPosition;

            _busyInCalculate = false;
        }

        /// <summary>
        /// Calc the _endPositionDefinitions according to _startPositionDefinitions, _intervalDefinitions and number of points to add
        /// </summary>
        /// <param name="baseTarget"></param>
        private void CalculateEndPosition(ExperimentBaseTarget baseTarget)
        {
            /// If busy do nothing
            if (_busyInCalculate)
                return;

            // Setting the end value raises EndPosition_DefinitionValueChanged; the flag stops it
            // from recalculating the start in turn.
            _busyInCalculate = true;

            // Using formula for calculate end position
            // End position = Start position + (number of points - 1) * interval
            double endPosition = (double)_startPositionDefinitions.Values[baseTarget].Value;

            if (NumberOfPoints != 0)
            {
                // Example: start 0, interval 2.5, 4 points gives end 0 + 3 * 2.5 = 7.5, which is
                // the position of the last point ApplyCommandExecute creates.
                endPosition += (NumberOfPoints - 1) * _intervalDefinitions.Values[baseTarget].Value.Value;
            }

            _endPositionDefinitions.Values[baseTarget].Value = endPosition;

            _busyInCalculate = false;
        }

        /// <summary>
        /// Calc the _endPositionDefinitions according to _startPositionDefinitions, _intervalDefinitions or number of points to add
        /// </summary>
        private void CalculateEndPositions()
        {
            // Uses the end model's axes as the key set, so the start and interval models must hold
            // the same axes. Start positions stay fixed and only ends move.
            foreach (ExperimentBaseTarget axis in _endPositionDefinitions.Values.Keys)
            {
                CalculateEndPosition(axis);
            }
        }

        #endregion


        #region ApplyCommand Methods

        /// <summary>
        /// ApplyCommandCanExecute method for ApplyCommand.
        /// </summary>
        /// <returns>tru if ApplyCommand can execute</returns>
        private bool ApplyCommandCanExecute()
        {
            // Apply is enabled only for 1 to 1000 points, so a count of zero or less never reaches
            // ApplyCommandExecute.
            return (NumberOfPoints > 0 && NumberOfPoints <= 1000);
        }

        /// <summary>
        /// ApplyCommandExecute method for ApplyCommand.
        /// Create new empty BasePoints and then pass it to AddBasePoints in AutomatedIdentificationToolViewModel for add the required points.
        /// </summary>
        private void ApplyCommandExecute()
        {
            List<ExpStepModel> basePoints = new List<ExpStepModel>();

            for (int pontNumber = 0; pontNumber < NumberOfPoints; pontNumber++)
            {
                ExpStepModel basePoint = new ExpStepModel();
                foreach (var axis in _startPositionDefinitions.Values)
                {
                    // Point i sits at start + i * interval on each axis. Example: start 0,
                    // interval 2.5, i = 3 gives 7.5. Every axis needs a start and an interval
                    // value.
                    double position = axis.Value.Value.Value + (pontNumber * _intervalDefinitions.Values[axis.Key].Value.Value);
                    basePoint.Values[axis.Key] = new DoubleValue(position);
                }
                basePoints.Add(basePoint);
            }
            // AIToolViewModel must be assigned before Apply runs. The points are handed over in
            // order from the start position outwards.
            AIToolViewModel.AddBasePoints(basePoints);
        }

        #endregion


        #region INotifyPropertyChanged implementation

        /// <summary>
        /// Implements INotifyPropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// OnPropertyChanged private method.
        /// Used to notify that a certain property has been changed.
        /// </summary>
        /// <param name="propertyName">The name of the property in String format.</param>
        private void OnPropertyChanged(string propertyName)
        {
            // Check if there are any Subscribers
            if (PropertyChanged != null)
            {
                // Call for PropertyChange
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }

}
