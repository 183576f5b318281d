/*
 * Lists the sound clips the game can play as one enum nested in a class.
 */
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
		EnterPortalLeft,
		EnterPortalRight,
		Score,
		SwitchLightsOn,
		SwitchLightsOff,
		UI_Tap,
	}
}
