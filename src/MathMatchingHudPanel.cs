/*
 * On click, opens the assigned help panel and pauses the first MathMatchingMechanics found in the
 * scene; Awake only logs an error when the panel is unassigned.
 */
using UnityEngine;

public class MathMatchingHudPanel : CoreMonoBehaviour {

    public UIPanel HelpPanel;

	// Use this for initialization
	protected override void Awake()
    {
        base.Awake();
        if (this.HelpPanel == null)
        {
            Debug.LogError("HelpPanel isn't set");
        }
	}
	
	void OnClick () {
        Debug.Log("OnClick");
        NGUITools.SetActive(HelpPanel.gameObject, true);
        MathMatchingMechanics mathMatchGame = FindObjectOfType(typeof(MathMatchingMechanics)) as MathMatchingMechanics;
        mathMatchGame.PauseGame();
	}
}
