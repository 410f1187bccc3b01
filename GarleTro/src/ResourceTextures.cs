using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads textures from Resources once and keeps them; a missing texture is returned as null.
/// </summary>
public static class ResourceTextures {

	private static Dictionary<string, Texture2D> cache = new Dictionary<string, Texture2D>();

	public static Texture2D GetTexture(string path) {
		Texture2D texture;
		if(!cache.TryGetValue(path, out texture)) {
			texture = Resources.Load(path, typeof(Texture2D)) as Texture2D;
			cache[path] = texture;
		}
		return texture;
	}
}
