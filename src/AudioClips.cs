using UnityEngine;

public class AudioClips
{
	public enum Clip
	{
		InGame,
		BallSound,
		Crash,
		GoUp,
		GoDown,
		PortalLeft,
		PortalRight,
		Score,
		SwitchLightsOn,
		SwitchLightsOff,
		UI_Tap,
	}
}
