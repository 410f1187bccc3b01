/// <summary>
/// Kind of music a creature plays (CritterMusicData.musicType).
/// </summary>
public enum CritterMusicType {
	Ambient
}
