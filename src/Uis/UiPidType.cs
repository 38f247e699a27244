/*
 * PID kinds selectable in the UI: none, or one of six control channels.
 */
namespace SeltaVel.Ai.Uis
{
	public enum UiPidType
	{
		None,
		Roll,
		Pitch,
		Yaw,
		Strafe,
		Hover,
		Forwards
	}
}
