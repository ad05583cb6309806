/*
 * Ribbon tab whose only command opens a floating tool window. The button's string parameter is
 * wrapped in a FloatingWindowCommandParameter and passed to the repository command named
 * CreateFloatingWindowCommand.
 */
using SyreLio.Ribbons.Core.ViewModel;
using GalaSoft.MvvmLight.Command;
using SyreLio.Ribbons.ViewModel.FloatingTools;
using System.Windows.Input;
using SyreLio.Controller.Command;
using SyreLio.PathEditor.Model;
using SyreLio.PathEditor.ViewModel;
using SyreLio.AutomatedIdentification.Model;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs
{
    public class FloatingToolsRibbonViewModel : RibbonViewModelBase
    {

        public ICommand FloatButtonCommand { get; set; }

        public FloatingToolsRibbonViewModel()
        {
            FloatButtonCommand = new RelayCommand<string>(FloatButtonCommandExec);
        }

        /// <summary>
        /// The command is looked up by name on every press, and the parameter's second argument is
        /// always null.
        /// </summary>
        public void FloatButtonCommandExec(string name)
        {

            var command = CommandRepository.Instance.GetCommand("CreateFloatingWindowCommand");
            command.Execute(new FloatingWindowCommandParameter(name, null));

        }



        public override string HelpKey
        {
            get { return "FloatingToolsRibbon"; }
        }
    }

}
