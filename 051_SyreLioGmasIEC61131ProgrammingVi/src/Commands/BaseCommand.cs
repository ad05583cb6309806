using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using System.Windows.Data;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands
{
    /// <summary>
    /// base command 
    /// </summary>
    public abstract class BaseCommand : ICommand
    {
        /// <summary>
        /// base conctructor
        /// </summary>
        /// <param name="converter"></param>
        protected BaseCommand(IMultiValueConverter converter)
        {
            Converter = converter;
            // A new command starts as completed until Execute reports otherwise.
            IsOk      = true;
        }

        /// <summary>
        /// base constructor
        /// </summary>
        protected BaseCommand()
            : this(new BaseCommandParameterConverter())
        {
        }

        /// <summary>
        /// The event fired when you should check can execute 
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                // Locking on this guards the delegate combine, so handlers added or removed from
                // different threads are not lost.
                lock (this)
                    _fireCanExecuteAction += value;
            }

            remove
            {

                lock (this)
                    _fireCanExecuteAction -= value;
            }
        }

        /// <summary>
        /// function for fire action when you can execute 
        /// </summary>
        /// <param name="e">event arguments</param>
        public void FireCanExecuteAction(EventArgs e)
        {
            // make a copy to allow for thread safety 
            EventHandler fireCanExecuteActionCopy = _fireCanExecuteAction;

            if (fireCanExecuteActionCopy != null)
                fireCanExecuteActionCopy(this, e);
        }

        #region for src mode 
        /// <summary>
        /// Getter/setter converter
        /// </summary>
        public IMultiValueConverter Converter
        {
            get;
            set;
        }

        /// <summary>
        /// convert parameter to object
        /// </summary>
        /// <param name="parameter">object with parameters</param>
        /// <param name="targetType">type ot convert</param>
        /// <param name="context">working context</param>
        /// <returns>converted object</returns>
        public Object Convert(Object parameter, Type targetType, Object context = null)
        {
            // With no converter set, every typed getter in derived commands yields null rather
            // than throwing.
            if (Converter == null)
                return null;

            // Only BaseCommandParameterConverter has the three-argument Convert used here; any
            // other IMultiValueConverter assigned to Converter makes this return null.
            if (!(Converter is BaseCommandParameterConverter))
                return null;

            return (Converter as BaseCommandParameterConverter).Convert(parameter, targetType, context);
        }

        /// <summary>
        /// get parameter value from array
        /// </summary>
        /// <param name="value">parameters array</param>
        /// <param name="index">index of selected parameter</param>
        /// <returns>parameter object</returns>
        public Object GetParameter(Object value, uint index)
        {
            Object[] arr = value as Object[];
            // Index is unsigned, so negatives cannot reach here; an index equal to or past the
            // length, or a non-array value, gives null.
            if (arr == null || arr.Length <= index)
                return null;
            return arr[index];
        }        
        #endregion

        /// <summary>
        /// indicate that operation was compeleted
        /// </summary>
        public bool IsOk
        {
            get;
            set;
        }

        /// <summary>
        /// command can execute
        /// </summary>
        /// <param name="parameter">object parameter</param>
        /// <returns>true - can execute, otherwise - false</returns>
        public abstract bool CanExecute(object parameter);

        /// <summary>
        /// execute command
        /// </summary>
        /// <param name="parameter">object parameter</param>
        public abstract void Execute(object parameter);

        /// <summary>
        /// Action that fires if can execute
        /// </summary>
        EventHandler _fireCanExecuteAction;
    }
}
