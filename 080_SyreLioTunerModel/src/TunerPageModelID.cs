/// <summary>
/// Identifies each tuner page: settings pages, current, gantry and velocity/position
/// identification, design and verification, and summary and monitor. Values number from zero in
/// declaration order, and Unknown sits among them.
/// </summary>
public enum TunerPageModelID
{
	ApplicationSettings,
	MotorSettings,
	FeedbackSettings,
	CurrentLimits,
	VelocityAndPositionLimits,
	Protections,
	Brakes,
	SettlingWindow,
	InputsAndOutputs,	
	CurrentIdentification,
	CurrentDesign,
	CurrentVerification,
	GantryIdentification,
	GantryDesign,
	VelocityPositionIdentification,
	VelocityPositionDesign,
	Scheduling,
	VelocityPositionVerification,
	Commutation,
	SensorCalibration,
	AutoTuning,
    ExternalReference,
    Emulation,
    Unknown,
    DispalyUserUnits,
    DriveUserUnits,
    VelocityPositionBodeVerification,
    CurrentBodeVerification,
    StepperClosedLoop,
    Summary,
    CurrentMonitor
}
