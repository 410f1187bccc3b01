using UnityEngine;

namespace Galnenix
{
	/// <summary>
	/// Extensions to work with Unity's Renderer class
	/// </summary>
	public static class RendererExtension
	{
		/// <summary>
		/// Sets whether or not the renderer should be enabled recursively for all renderers
		/// contained in the GameObject tree
		/// </summary>
		/// <param name="renderer">Renderer to be recursed down from to set enabled value.</param>
		/// <param name="enable">Value of Renderer.enabled being set.</param>
		public static void SetEnabledRecursively( this Renderer renderer, bool enable )
		{
			renderer.enabled = enable;
			// GetComponentsInChildren includes the starting renderer itself, so that renderer is
			// set twice. Inactive children are skipped by this overload.
			Renderer[] renderers = renderer.GetComponentsInChildren<Renderer> ();
			foreach ( Renderer rendererChild in renderers )
			{
				rendererChild.enabled = enable;
			}
		}
	}
}
