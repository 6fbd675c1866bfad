/*
 * A click opens the help panel and pauses a SequenceMatchingMechanics found by searching the
 * scene. That search runs again on every click.
 */
using UnityEngine;

public class SequenceMatchingHudPanel : CoreMonoBehaviour {
	public HelpPanel HelpPanelComp;
	public MenusPanelManager MenuPanelManager;
	
	protected override void Awake() {
		base.Awake();
		if (this.HelpPanelComp == null) {
			Debug.LogError("HelpPanelComp isn't set");
		}
		if (MenuPanelManager == null) {
			Debug.LogError("MenuPanelManager isn't set");
		}
    }

    void OnClick() {
        Debug.Log("OnClick");
        this.HelpPanelComp.OpenMenuStuff();
        SequenceMatchingMechanics fuck = (SequenceMatchingMechanics) GameObject.FindObjectOfType(typeof(SequenceMatchingMechanics));
        fuck.PauseGame();
    }
}
