/*
 * Links a GMAS child target to its parent: for a GMASChildTargetModel parameter it looks up the
 * workspace target named by ParentGMASName and stores it as Parent. Other parameters are ignored.
 */
using System;
using System.Windows.Input;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Main.Model;

namespace SyreLio.Workspace.Command
{
	public class GetMaestroNetworkTargetModelParentCommand:ICommand
	{
		public bool CanExecute(object parameter)
		{
			return true;
		}

		public event EventHandler CanExecuteChanged;
		public void Execute(object parameter)
		{
			GMASChildTargetModel trg = parameter as GMASChildTargetModel;
			if(trg != null)
			{
				TargetModel parentModel = MainModel.Instance.Workspace.Targets.GetTarget(trg.ParentGMASName);
				trg.Parent = parentModel;
				
			}
		}

	}
}
