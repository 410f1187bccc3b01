/*
 * Gives debug text for a character controller through its transform, plus a per-frame move that
 * uses a blended point.
 */
using UnityEngine;
using Galnenix;

public static class CharacterControllerExtension 
{
	public static string DebugLog(this CharacterController character)
	{
		return character.transform.DebugLog();
	}
	
	public static void LerpPosition(this CharacterController character, Vector3 positionFrom, Vector3 positionTo, float time)
	{
		Debug.Log("lerping: (" + (positionTo - positionFrom) + "): " + Galnenix.Math.Vector3Lerp(positionFrom, positionTo, time).DebugLog());
		// Move reads its argument as an offset, so step from the current position to the blended point.
		character.Move(Galnenix.Math.Vector3Lerp(positionFrom, positionTo, time) - character.transform.position);
	}
}
