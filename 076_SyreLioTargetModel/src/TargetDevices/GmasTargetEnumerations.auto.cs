/*
 * Enumerations for a Maestro controller's bulk-read mode, state, runtime kind, PI mode and modulo
 * mode, plus an interface exposing three ICommand properties and a change-event delegate.
 */
namespace SyreLio.Target.Model.TargetDevices
{
	public enum GmasBulkReadModes
	{
		NotSet,
		Preset5,
		DynamicPreset,
		TwoBuffers,
		UserDefined
	}

	public enum GmasState
	{
		PreOp = 0,
		Operational = 1
	}

	public enum IECRuntimeType
	{
		/// <summary>
		/// Unknown is -1, so 0 stays Straton and a default-initialised field reads as Straton, not
		/// Unknown.
		/// </summary>
		Unknown = -1,
		Straton = 0,
		Enhanced = 1
	}

	public interface IMaestroCommander
	{
		System.Windows.Input.ICommand ResetErrorCountersCommand { get; }

		System.Windows.Input.ICommand ResetErrorsCommand { get; }

		System.Windows.Input.ICommand RestartMaestroCommand { get; }
	}

	public enum MaestroPIModes
	{
		NotSet = 0,
		NotSupported,
		PI_Manager1,
		PI_Manager2,
		PI_Manager3,
		ClassicPI,
		ReducedIPAddressSpace
	}

	public enum ModuloModeEnum
	{
		Normal,
		Negative,
		Positive,
		Optimized
	}

	public delegate void TargetMotionParametersPropertyChangedHandler(object sender,
		TargetMotionParametersPropertyChangedEventArgs eventArgs);
}
