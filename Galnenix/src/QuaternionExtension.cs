using UnityEngine;

namespace Galnenix
{
	/// <summary>
	/// Quaternion extension.
	/// </summary>
	public static class QuaternionExtension
	{
		/// <summary>
		/// The magnitude shown is that of the Euler angle vector, not of the quaternion.
		/// </summary>
		private const string DebugText = "Q({0}. {1}. {2}. m: {3})";

		/// <summary>
		/// Debugs the Quaternion contents by using String.Format with {0} being x of euler,
		/// {1} being y of euler, {2} being z of euler, and {3} being quaternion's euler
		/// vector's magnitude.
		/// </summary>
		/// <returns>The string with Vector3's contents.</returns>
		/// <param name="quaternion">Vector for whom's debug you'd like to print.</param>
		public static string DebugLog( this Quaternion quaternion )
		{
			// eulerAngles is recomputed on every access, so it is read four times here.
			return string.Format ( DebugText,
				quaternion.eulerAngles.x.DebugLog (),
				quaternion.eulerAngles.y.DebugLog (),
				quaternion.eulerAngles.z.DebugLog (),
				quaternion.eulerAngles.magnitude.DebugLog () );
		}
	}
}
