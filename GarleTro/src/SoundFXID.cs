/// <summary>
/// One-shot sounds played by AudioManager.PlayInGameAudio; each indexes AudioManager.soundFXClips.
/// </summary>
public enum SoundFXID {
	PanelClick,
	FoundWaldo,
	GetInfo,
	Migration,
	Purchased
}
