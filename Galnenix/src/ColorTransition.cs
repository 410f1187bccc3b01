using System.Collections;
using UnityEngine;

namespace Galnenix
{
	/// <summary>
	/// Color transition.
	/// </summary>
	public static class ColorTransition
	{
		/// <summary>
		/// Lerps Lights Ambient Light Color from one Color to Another During a Certain Amount of Time
		/// </summary>
		/// <returns>The ambient light.</returns>
		/// <param name="from">From color</param>
		/// <param name="to">To color</param>
		/// <param name="time">Time it takes to lerp</param>
		public static IEnumerator LerpAmbientLight( Color from, Color to, float time )
		{
			float lerpTime = 0;
			// A time of 0 gives an infinite rate, so the first step overshoots 1 and the loop ends
			// after one frame. For example, time 2 gives rate 0.5, which is about 120 frames at 60
			// fps.
			float rate = 1 / time;
			while ( lerpTime < 1 )
			{
				// lerpTime can go past 1 on the last frame, so the final colour depends on how
				// Math.ColorLerp treats values above 1.
				lerpTime += Time.deltaTime * rate;
				RenderSettings.ambientLight = Math.ColorLerp( from, to, lerpTime );
				// Yielding null resumes the coroutine on the next frame, so each step uses that
				// frame's deltaTime.
				yield return null;
			}
		}

		/// <summary>
		/// Lerps Level's Fog Color from one Color to Another During a Certain Amount of Time
		/// </summary>
		/// <returns>The fog color.</returns>
		/// <param name="from">From color</param>
		/// <param name="to">To color.</param>
		/// <param name="time">The time it takes to lerp.</param>
		public static IEnumerator LerpFogColor( Color from, Color to, float time )
		{
			float lerpTime = 0;
			// For example, time 4 gives rate 0.25, so lerpTime reaches 1 after about four seconds
			// of frames.
			float rate = 1.0f / time;

			while ( lerpTime < 1 )
			{
				lerpTime += Time.deltaTime * rate;
				RenderSettings.fogColor = Math.ColorLerp( from, to, lerpTime );
				yield return null;
			}
		}

		/// <summary>
		/// Lerps a Material's color over a certain amount of time
		/// </summary>
		/// <param name="material">Material to lerp</param>
		/// <param name="from">From color</param>
		/// <param name="to">To color</param>
		/// <param name="time">Time to take</param>
		public static IEnumerator LerpMaterialColor( Material material, Color from, Color to, float time )
		{
			float lerpTime = 0;
			float rate = 1 / time;

			while ( lerpTime < 1 )
			{
				lerpTime += Time.deltaTime * rate;
				// The material reference is used on every frame, so it must stay valid for the
				// whole transition.
				material.color = Math.ColorLerp( from, to, lerpTime );
				yield return null;
			}
		}

		/// <summary>
		/// Lerps Light Color from one Color to Another During a Certain Amount of Time
		/// </summary>
		/// <returns>The light.</returns>
		/// <param name="light">Light to change color of</param>
		/// <param name="from">From color</param>
		/// <param name="to">To color</param>
		/// <param name="time">Time to lerp</param>
		public static IEnumerator LerpLightColor( Light light, Color from, Color to, float time )
		{
			float lerpTime = 0;
			float rate = 1.0f / time;
			while ( lerpTime < 1 )
			{
				lerpTime += Time.deltaTime * rate;
				// The interpolation is delegated to the Light extension, which takes the same
				// lerpTime.
				light.LerpColor( from, to, lerpTime );
				yield return null;
			}
		}

		/// <summary>
		/// Lerps vertex Colors for a given mesh from one set of colors to another set
		/// over time.
		/// </summary>
		/// <returns>The mesh colors.</returns>
		/// <param name="mesh">Mesh for which to lerp vertex colors.</param>
		/// <param name="fromColors">From colors.</param>
		/// <param name="toColors">To colors.</param>
		/// <param name="time">Time it takes to lerp</param>
		public static IEnumerator LerpMeshColors( Mesh mesh, Color[] fromColors, Color[] toColors, float time )
		{
			float lerpTime = 0;
			float rate = 1 / time;

			while ( lerpTime < 1 )
			{
				lerpTime += Time.deltaTime * rate;
				// The colours are read fresh each frame and written back, because mesh.colors
				// hands back an array that has to be reassigned to take effect.
				Color[] colors = mesh.colors;
				for ( int i = 0; i < colors.Length; i++ )
				{
					// Both colour arrays must have at least as many entries as the mesh has vertex
					// colours, or an IndexOutOfRangeException is thrown.
					colors[i] = Math.ColorLerp( fromColors[i], toColors[i], lerpTime );
				}
				mesh.colors = colors;
				yield return null;
			}
		}
	}
}
