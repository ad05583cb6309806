/*
 * Lists axis control configurations, covering multi-axis setups, loop types, stepper variants,
 * feedback encodings and step/direction modes.
 */
namespace SyreLio.Tuner.Model
{
    public enum AxisControlEnum
    {
        SingleAxis,
        StepperNoFeedback,
        StepperWithFeedback,
        Gantry,
        Planar,
        Duet,
        Other,
		/// <summary>
		/// No member has an explicit value, so each one's integer is its position from zero;
		/// inserting a member shifts every later value.
		/// </summary>
		SynchronizedCurrent,
		VPFAmplifier,
		Current,
		Velocity,
		Position,
		DualLoop,
		StepperGantry,
		Torque,
		Commutation,
		BiSS,
		SinCos,
		VelocityWithBrakeMasterOnPosition,
		FrequencyGenerator,
		ExtTorque,
		MainAxisTuning,
		None,
		PositionVelocity,
		STEPPER_AS_CURRENT,
		STEPPER_AS_VELOCITY,
		StepDir,
		StepDirPWM,
		VectorControl,
		XYZ,
		XY,
		CommutationAndRotaryPosition,
		RotaryIxIy,
		LinearHalLineInterpolationAndPositionController,
		CommutationHalls
    }
}
