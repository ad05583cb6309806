/*
 * Holds the state of a command-sending tool: the current command line, an echo buffer with two
 * echo flags, and the custom commands model in use. Replacing the commands model raises
 * before/after events around the assignment and hooks the new model's selection changes to the
 * ribbon refresh event, so listeners re-enable buttons whenever the selection moves.
 */
using System;
using System.Text.RegularExpressions;
using SyreLio.Tools.Model.CustomCommands;
using SyreLio.Core.Base.CustomCommands;

namespace SyreLio.Tools.Model
{
    public class CommandSendingToolModel : ToolModel
    {
        public delegate void EchoBufferHandler();
        public event EchoBufferHandler EchoBufferChanged;

        public delegate void CommandModelChanged();
        public event CommandModelChanged BeforeCommandModelChangedEvent;
        public event CommandModelChanged AfterCommandModelChangedEvent;

        public delegate void SetEnabledRibbonButtons();
        public event SetEnabledRibbonButtons SetEnabledRibbonButtonsEvent;

        protected bool isSelectedChanged;

        #region Fields
        private string _commandLine = "";
        CustomCommandsModel _commandModel; 
        string _echoBuffer;
        bool _echoCommand;
        bool _echoAxis;
        #endregion Fields

        #region Ctor
        public CommandSendingToolModel(){}
        #endregion Ctor

        /// <summary>
        /// Strips everything up to and including the last ".Gateway." because the leading .+ is
        /// greedy: "A.B.Gateway.Motor" gives "Motor", and "X.Gateway.Y.Gateway.Z" gives "Z". A name
        /// without that segment, or one starting with ".Gateway." (nothing before it for .+ to
        /// match), comes back unchanged.
        /// </summary>
        public static string GetTargetPartialName(string fullName)
        {
            string targetPartialName = Regex.Replace(fullName, @"^.+\.Gateway\.", "");
            return targetPartialName;
        }

        /// <summary>
        /// Returns an empty string rather than null when no target is selected.
        /// </summary>
        public string GetTargetName()
        {
            if (SelectedTarget != null)
                return SelectedTarget.DictionaryName;
            else
                return "";
        }

        /// <summary>
        /// Forwards to the commands model, so CommandModel must be assigned first; _commandModel is
        /// null until then.
        /// </summary>
        public void UpdateCommandFileld(string field, int commandIndx,CommandField commandField)
        {
            _commandModel.UpdateCommandFileld(field, commandIndx, commandField);
        }

        #region Properties
       
        public string CurrentCommandLine { get { return _commandLine; } set { _commandLine = value; } }

        /// <summary>
        /// can be null.
        /// </summary>
        public CustomCommandsModel CommandModel 
        { 
            get { return _commandModel; }
            // Before fires only when a model was already present, and After only when the new
            // value is non-null, so assigning null over a model raises just Before;
            // NotifyPropertyChanged runs in every case.
            set 
            {
                // Open / Save As / New / Close
                if (_commandModel != null && BeforeCommandModelChangedEvent != null)
                    BeforeCommandModelChangedEvent();

                _commandModel = value; 

                // Open / Save As / New / Change Table
                if (_commandModel != null)
                {
                    if (AfterCommandModelChangedEvent != null)
                        AfterCommandModelChangedEvent();
                    // Ties selection changes in the new model to RefreshRibbonButtons through
                    // Selection_SelectionChangeEvent.
                    CommandModel.SelectionChangeEvent += Selection_SelectionChangeEvent;
                }
                NotifyPropertyChanged("CommandModel");
            }
        }        

        public string EchoBuffer
        {
            get { return _echoBuffer; }
            // Raises EchoBufferChanged on every assignment, even when the text is unchanged.
            set {
                _echoBuffer = value;
                OnEchoBufferChaged();
            }            
        }

        /// <summary>
        /// Setting EchoCommand or EchoAxis raises no event.
        /// </summary>
        public bool EchoCommand
        {
            get { return _echoCommand; }
            set { _echoCommand = value; }
        }

        public bool EchoAxis
        {
            get { return _echoAxis; }
            set { _echoAxis = value; }
        }
        #endregion Properties

        private void OnEchoBufferChaged()
        {
            if (EchoBufferChanged != null)
            {
                EchoBufferChanged();
            }
        }

        private void Selection_SelectionChangeEvent()
        {
            RefreshRibbonButtons();
        }
        public void RefreshRibbonButtons()
        {
            if (SetEnabledRibbonButtonsEvent != null)
                SetEnabledRibbonButtonsEvent();
        }
       private void CommandModel_FileNameChangedEvent()
        {
            // Update the tool status fileld.
            ExtraInfo = CommandModel.FileName;            
        }
    }
}
