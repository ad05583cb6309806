namespace SyreLio.MaestroStatusViewer.ViewModel.Commands
{
	using SyreLio.Core.UI.WPF;

	/// <summary>
	/// Сброс защелкнувших ошибок гейтвея Маэстро
	/// </summary>
	public class ResetMaestroErrorCountersCommand : CommandImpl
	{
		/// <summary>
		/// Выполнение команды
		/// </summary>
		/// <param name="parameter">параметр</param>
		public override void Execute(object parameter)
		{
			// The command acts only when the tool model itself is passed as CommandParameter; any
			// other parameter does nothing.
			var toolModel = parameter as MaestroStatusViewerToolModel;
			if (toolModel == null)
			{
				return;
			}

			toolModel.OnResetErrorCounters();
		}

		/// <summary>
		/// Проверка возможности выполнения команды
		/// </summary>
		/// <param name="parameter">параметр</param>
		/// <returns>true - можно выполнить команду; false - иначе</returns>
		public override bool CanExecute(object parameter)
		{
			var toolModel = parameter as MaestroStatusViewerToolModel;
			if (toolModel == null)
			{
				return false;
			}

			// The enabled state comes from the tool model's flag, so the UI updates only when
			// CanExecute is queried again.
			return toolModel.ResetErrorCountersCommandEnabled;
		}
	}
}
