using UnityEngine;

/// <summary>
/// Base of every GUI panel. Holds the panels' faders, advances them each fixed step, and has the
/// per-pass hook that GUIMasterManager calls from its OnGUI.
/// </summary>
public class GUIManagerBase : MonoBehaviour {

	protected GUIFader clickPromptFader = new GUIFader();
	protected GUIFader globalFader = new GUIFader();
	protected GUIFader facebookConnectPromptFader = new GUIFader();
	protected GUIFader firstDiveInPromptFader = new GUIFader();
	protected GUIFader invitePanelFader = new GUIFader();
	protected GUIFader levelUpPromptFader = new GUIFader();
	protected GUIFader cinematicInviteFader = new GUIFader();
	protected GUIFader famousUserPanelFader = new GUIFader();
	protected GUIFader guestDiveInRegPromptFader = new GUIFader();
	protected GUIFader helpMessageFader = new GUIFader();
	protected GUIFader updateUserInfoPanelFader = new GUIFader();
	protected GUIFader feedPanelFader = new GUIFader();
	protected GUIFader fullscreenFrameFader = new GUIFader();
	protected GUIFader tutorialPanelFader = new GUIFader();
	protected GUIFader whaleDonationPanelFader = new GUIFader();

	private GUIFader[] faders;

	public virtual void FixedUpdate() {
		if(faders == null) {
			faders = new GUIFader[] { clickPromptFader, globalFader, facebookConnectPromptFader, firstDiveInPromptFader,
				invitePanelFader, levelUpPromptFader, cinematicInviteFader, famousUserPanelFader, guestDiveInRegPromptFader,
				helpMessageFader, updateUserInfoPanelFader, feedPanelFader, fullscreenFrameFader, tutorialPanelFader,
				whaleDonationPanelFader };
		}
		foreach(GUIFader fader in faders) {
			fader.FixedUpdate();
		}
	}

	/// <summary>
	/// Called by GUIMasterManager once per IMGUI pass while the entire UI is shown.
	/// </summary>
	public virtual void PelranoOnGUI() {
	}
}
