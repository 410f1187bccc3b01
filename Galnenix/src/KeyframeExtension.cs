/*
 * Builds a one-line debug string for an animation keyframe and formats each float through the
 * float DebugLog helper.
 */
using UnityEngine;

namespace Galnenix
{
	public static class KeyframeExtension 
	{
		/// <summary>
		/// The out tangent is printed before the in tangent.
		/// </summary>
		const string DebugText = "Keyframe(time: {0}, value: {1}, tangentMode: {2}, outTangent: {3}, inTangent: {4})";
		public static string DebugLog(this Keyframe frame)
		{
			return string.Format(DebugText, frame.time.DebugLog(), frame.value.DebugLog(), frame.tangentMode, frame.outTangent.DebugLog(), frame.inTangent.DebugLog());
		}
	}
}
