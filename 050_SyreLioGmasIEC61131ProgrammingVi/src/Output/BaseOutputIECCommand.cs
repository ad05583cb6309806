/*
 * Base for output-pane commands: installs the output parameter converter and gives the output tab
 * page a command parameter resolves to, or null.
 */
using SyreLio.GmasIEC61131Programming.ViewModel.Commands;

namespace SyreLio.GmasIEC61131Programming.View.Output
{
	#region BaseOutputIECCommand Class

    public abstract class BaseOutputIECCommand : BaseCommandEx
    {
        protected BaseOutputIECCommand()
        {
            Converter = new OutputCommandParameterConverter();
        }
        
        #region Public Members
        
        public TabPageOutputSimple GetPageOutput(object parameter)
        {
            return OutputCommandParameterConverter.GetPageOutput(parameter);
        }

        #endregion Public Members

	}

	#endregion BaseOutputIECCommand Class

}
