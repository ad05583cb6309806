/*
 * Attaches to a DataGrid and binds the standard Open, Save, Copy, Cut and Paste commands to the
 * custom-command tool model reached through a bound view model. The work runs in the CanExecute
 * handlers, while the Executed handlers are empty. Open and Save hand the model to file load and
 * save actions, and the clipboard commands call the model's command list directly.
 */
using System.Windows;
using System.Windows.Input;
using SyreLio.Tools.Action.CustomCommands;
using SyreLio.Tools.Model;
using SyreLio.View.Model.Drive;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace SyreLio.View.Tools.Drive.Behavior
{
	public class DriveCustomCmdBehavior : Behavior<DataGrid>
	{
		#region DriveCustomViewModel (DependencyProperty)

		/// <summary>
		/// Set from XAML. Open and Save read it without a null check, while Copy, Cut and Paste
		/// skip their work when it is null.
		/// </summary>
		public static readonly DependencyProperty DriveCustomViewModelProperty = DependencyProperty.Register(
			"DriveCustomViewModel",
			typeof(DriveCustomCmdToolViewModel),
			typeof(DriveCustomCmdBehavior),
			new UIPropertyMetadata(null)
			);
		
		public DriveCustomCmdToolViewModel DriveCustomViewModel
		{
			get { return (DriveCustomCmdToolViewModel)GetValue(DriveCustomViewModelProperty); }
			set { SetValue(DriveCustomViewModelProperty, value); }
		}

		#endregion


		/// <summary>
		/// Each binding is added to the grid's own CommandBindings, so the handlers run only when
		/// the routed command reaches this DataGrid.
		/// </summary>
		protected override void OnAttached()
		{
			base.OnAttached();

			var customOpenDefBind = new CommandBinding(ApplicationCommands.Open, OpenCommandExecuted, OpenCommandCanExecute);
			AssociatedObject.CommandBindings.Add(customOpenDefBind);

			var customSaveDefaultBinding = new CommandBinding(ApplicationCommands.Save, SaveCommandExecuted, SaveCommandCanExecute);
			AssociatedObject.CommandBindings.Add(customSaveDefaultBinding);

			var customCopyDefaultBinding = new CommandBinding(ApplicationCommands.Copy, CopyCommandExecuted, CopyCommandCanExecute);
			AssociatedObject.CommandBindings.Add(customCopyDefaultBinding);

			var customCutDefaultBinding = new CommandBinding(ApplicationCommands.Cut, CutCommandExecuted, CutCommandCanExecute);
			AssociatedObject.CommandBindings.Add(customCutDefaultBinding);

			var customPasteDefaultBinding = new CommandBinding(ApplicationCommands.Paste, PasteCommandExecuted, PasteCommandCanExecute);
			AssociatedObject.CommandBindings.Add(customPasteDefaultBinding);


		}
  
		private void OpenCommandExecuted(object target, ExecutedRoutedEventArgs e)
		{
		}

		private void OpenCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
		{
			 // WPF can call CanExecute many times, for example on focus or input changes, and each
			 // call runs this load action again.
			 var act = new LoadCommandsFromFileAction();
		  act.Execute(DriveCustomViewModel.CustomCmdToolModel);
		}

		private void SaveCommandExecuted(object target, ExecutedRoutedEventArgs e)
		{
		}

		private void SaveCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
		{
		  // Like Open, this builds a new save action on every CanExecute query and passes it the
		  // current tool model.
		  var act = new SaveAllCommandsToFileAction();
		  act.Execute(DriveCustomViewModel.CustomCmdToolModel);
		}
  
		private void CopyCommandExecuted(object target, ExecutedRoutedEventArgs e)
		{ }

		private void CopyCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
		{
		  var customCmdModel = DriveCustomViewModel;
		  if (customCmdModel != null)
		  {
			// Clears the clipboard first so the copy replaces what was there and does not add to
			// it.
			customCmdModel.CustomCmdToolModel.CommandModel.clearClipboard();
			customCmdModel.CustomCmdToolModel.CommandModel.copyContiniousToClipboard();
		  }  
		}

		private void CutCommandExecuted(object target, ExecutedRoutedEventArgs e)
		{ }

		private void CutCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
		{
		  var customCmdModel = DriveCustomViewModel;
		  if (customCmdModel != null)
		  {
			// Clears, then moves the selection to the clipboard so it leaves the list.
			customCmdModel.CustomCmdToolModel.CommandModel.clearClipboard();
			customCmdModel.CustomCmdToolModel.CommandModel.moveToClipboard();
		  }
		}

		private void PasteCommandExecuted(object target, ExecutedRoutedEventArgs e)
		{ }

		private void PasteCommandCanExecute(object target, CanExecuteRoutedEventArgs e)
		{
		  // Inserts clipboard contents into the command list, and does nothing when no view model
		  // is bound.
		  var customCmdModel = DriveCustomViewModel;
		  if (customCmdModel != null)
			customCmdModel.CustomCmdToolModel.CommandModel.insertFromClipboard();
		}
	}
}
