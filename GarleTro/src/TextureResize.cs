using UnityEngine;

/// <summary>
/// Resizes textures.
/// </summary>
public static class TextureResize {

	/// <summary>
	/// Nearest-neighbour resize; tex is replaced by a new texture of the given size.
	/// </summary>
	public static void Point(ref Texture2D tex, int width, int height) {
		Texture2D result = new Texture2D(width, height);
		for(int y = 0; y < height; y++) {
			for(int x = 0; x < width; x++) {
				result.SetPixel(x, y, tex.GetPixel(x * tex.width / width, y * tex.height / height));
			}
		}
		result.Apply();
		tex = result;
	}
}
