using System.Linq;
using UnityEngine;

namespace Galnenix
{
	/// <summary>
	/// Wrapper for Unity's Input static class
	/// </summary>
	public static class Input
	{
		/// <summary>
		/// Determines if one of multiple buttons is held.
		/// </summary>
		/// <returns><c>true</c>, if one of the button is held, <c>false</c> otherwise.</returns>
		/// <param name="buttonNames">A series of button names.</param>
		public static bool ButtonHeld( params string[] buttonNames )
		{
			// Any returns false for an empty list. A null array passed explicitly throws.
			return buttonNames.Any ( UnityEngine.Input.GetButton );
		}

		/// <summary>
		/// Determines if one of the given buttons has been pressed in the latest frame
		/// </summary>
		/// <returns><c>true</c>, if one of the given buttons is pressed, <c>false</c> otherwise.</returns>
		/// <param name="buttonNames">A series of button names.</param>
		public static bool ButtonDown( params string[] buttonNames )
		{
			return buttonNames.Any ( UnityEngine.Input.GetButtonDown );
		}

		/// <summary>
		/// Determines if any of the given buttons are lifted in the latest frame
		/// </summary>
		/// <returns><c>true</c>, if one of the given buttons are lifted, <c>false</c> otherwise.</returns>
		/// <param name="buttonNames">A series of button names.</param>
		public static bool ButtonUp( params string[] buttonNames )
		{
			return buttonNames.Any ( UnityEngine.Input.GetButtonUp );
		}

		/// <summary>
		/// Gets axis data for smoothed transitions of a given axis name.
		/// </summary>
		/// <returns>The axis.</returns>
		/// <param name="axisName">Axis name.</param>
		public static float Axis( string axisName )
		{
			return UnityEngine.Input.GetAxis ( axisName );
		}

		/// <summary>
		/// Gets axis data for raw immediate -1, 0, or 1 axis transitions of a given axis name.
		/// </summary>
		/// <returns>The axis raw.</returns>
		/// <param name="rawAxis">Raw axis.</param>
		public static float AxisRaw( string rawAxis )
		{
			return UnityEngine.Input.GetAxisRaw ( rawAxis );
		}

		/// <summary>
		/// Determines if one of multiple axis names are greater than 0.
		/// </summary>
		/// <returns><c>true</c>, if one of multiple axes' value are greater than 0, <c>false</c> otherwise.</returns>
		/// <param name="axisNames">A series of axis names.</param>
		public static bool AnyAxis( params string[] axisNames )
		{
			// Only positive axis values count, so an axis held in the negative direction returns
			// false.
			return axisNames.Any ( button => UnityEngine.Input.GetAxis ( button ) > 0 );
		}

		/// <summary>
		/// Determines if a series of keys are held in this frame.
		/// </summary>
		/// <returns><c>true</c>, if any of the given keys are held, <c>false</c> otherwise.</returns>
		/// <param name="keys">A series of KeyCodes.</param>
		public static bool KeyHeld( params KeyCode[] keys )
		{
			return keys.Any ( UnityEngine.Input.GetKey );
		}

		/// <summary>
		/// Determines if a series of keys is pressed in this frame.
		/// </summary>
		/// <returns><c>true</c>, if any of the given keys are pressed, <c>false</c> otherwise.</returns>
		/// <param name="keys">A series of KeyCodes.</param>
		public static bool KeyDown( params KeyCode[] keys )
		{
			return keys.Any ( UnityEngine.Input.GetKeyDown );
		}

		/// <summary>
		/// Determines if a series of keys is a char
		/// </summary>
		/// <returns><c>true</c>, if any of the given keys are pressed, <c>false</c> otherwise.</returns>
		/// <param name="keys">A series of chars.</param>
		public static bool KeyDown( params char[] keys )
		{
			string inputString = UnityEngine.Input.inputString;
			// The null check comes first because inputString is empty on frames with no typed
			// characters.
			return !inputString.IsNullOrEmpty () && inputString.Contains ( keys );
		}

		/// <summary>
		/// Determines if a string matching a given Regex expression has been pressed this
		/// frame
		/// </summary>
		/// <returns><c>true</c>, if key down was found, otherwise<c>false</c>.</returns>
		/// <param name="regexPattern">Regular Expression pattern to detect for</param>
		public static bool KeyDown( string regexPattern )
		{
			string inputString = UnityEngine.Input.inputString;
			// The pattern is tested against all characters typed this frame, and an invalid
			// pattern throws ArgumentException.
			return !inputString.IsNullOrEmpty () && inputString.IsMatch ( regexPattern );
		}

		/// <summary>
		/// Determines if any series of keys are lifts up in this prior frame.
		/// </summary>
		/// <returns><c>true</c>, if any of the given keys are given up, <c>false</c> otherwise.</returns>
		/// <param name="keys">A series of KeyCodes.</param>
		public static bool KeyUp( params KeyCode[] keys )
		{
			return keys.Any ( UnityEngine.Input.GetKeyUp );
		}

		/// <summary>
		/// Determines if any of a series of mouse buttons are held.
		/// </summary>
		/// <returns><c>true</c>, if any of the given mouse buttons are held, <c>false</c> otherwise.</returns>
		/// <param name="mouseButtons">A series of ints representing mouse button numbers.</param>
		public static bool MouseButtonHeld( params int[] mouseButtons )
		{
			return mouseButtons.Any ( UnityEngine.Input.GetMouseButton );
		}

		/// <summary>
		/// Determine sif any of a series of mouse buttons are pressed.
		/// </summary>
		/// <returns><c>true</c>, if any of the given mouse buttons have been pressed, <c>false</c> otherwise.</returns>
		/// <param name="mouseButtons">A series of ints representing mouse button numbers.</param>
		public static bool MouseButtonDown( params int[] mouseButtons )
		{
			return mouseButtons.Any ( UnityEngine.Input.GetMouseButtonDown );
		}

		/// <summary>
		/// Determines if any of a series of mouse buttons are up in the prior frame.
		/// </summary>
		/// <returns><c>true</c>, if any of the given mouse buttons was give up, <c>false</c> otherwise.</returns>
		/// <param name="mouseButtons">A series of ints representing mouse button numbers.</param>
		public static bool MouseButtonUp( params int[] mouseButtons )
		{
			return mouseButtons.Any ( UnityEngine.Input.GetMouseButtonUp );
		}

		/// <summary>
		/// Determines if any of a series of controller names are connected to the
		/// computer in this frame.
		/// </summary>
		/// <returns><c>true</c>, if any of the joysticks were currently connected, <c>false</c> otherwise.</returns>
		/// <param name="joysticks">A series of names representing joysticks.</param>
		public static bool IsJoystickConnected( params string[] joysticks )
		{
			string[] joysticksConnected = UnityEngine.Input.GetJoystickNames();
			// Names must match exactly, including case and spacing. A null entry in joysticks
			// throws.
			return joysticksConnected.Any ( joystickName => joysticks.Any ( joy => joy.Equals ( joystickName ) ) );
		}

		/// <summary>
		/// Reset all Unity Input Axes in case they are stuck.
		/// </summary>
		public static void Reset()
		{
			UnityEngine.Input.ResetInputAxes ();
		}
	}
}
