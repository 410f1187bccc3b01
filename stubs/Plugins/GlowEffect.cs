// Stands in for Unity's GlowEffect image effect: keeps its settings, draws nothing.
using UnityEngine;

public class GlowEffect : MonoBehaviour
{
	public float glowIntensity = 1.5f;
	public int blurIterations = 3;
	public float blurSpread = 0.7f;
	public Color glowTint = new Color(1, 1, 1, 0);
}
