/*
 * Always-enabled command that, when executed, runs the IActionBase set in its Action property and
 * does nothing while none is set.
 */
using System;
using System.Windows.Input;
using SyreLio.Controller.Action;
using SyreLio.Main.Model;

namespace SyreLio.Workspace.Command
{
	public class LoadWorkspaceCommand : ICommand
	{
		public static string LoadWorkspaceId = "LoadWorkspaceCommand";
		public bool CanExecute(object parameter)
		{
			return true;
		}

		public event EventHandler CanExecuteChanged;
		public void Execute(object parameter)
		{
			if(Action != null)
			{
				Action.Execute();
			}
		}

		public IActionBase Action
		{
			get;
			set;
		}

	}
}
