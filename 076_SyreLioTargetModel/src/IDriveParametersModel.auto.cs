/*
 * Gives the selected single-axis drive and typed lookups of a parameter's best value by full name.
 */
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.Target.Model
{
	public interface IDriveParametersModel
	{
		SingleAxisTargetModel SelectedDrive
		{
			get;
		}

		int GetBestParamValueAsInteger(string fullName);

		double GetBestParamValueAsDouble(string fullName);

		float GetBestParamValueAsFloat(string fullName);
	}
}
