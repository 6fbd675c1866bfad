/*
 * Switches between the main, help and stats panels. Each open method stops any playing legacy
 * Animation on the panel it shows, resets that panel's local transform, activates it and
 * deactivates the other two. Nothing here opens the stats panel; it is only deactivated. The
 * static helpers are also called from HelpPanel.
 */
using UnityEngine;

public class MenusPanelManager : CoreMonoBehaviour {
    public GameObject PanelHelp;
    public GameObject PanelMain;
    public GameObject PanelStats;

    protected override void Awake() {
        base.Awake();
        if (PanelHelp == null) {
            Debug.LogError("PanelHelp is NOT set");
        }
        if (PanelMain == null) {
            Debug.LogError("PanelMain is NOT set");
        }
        if (PanelStats == null) {
            Debug.LogError("PanelStats is NOT set");
        }
    }
    
    public void OpenGameMenu() {
        KillAnimations(PanelMain.animation);
        ResetGameObjectToDefaultTransformValues(PanelMain);
        NGUITools.SetActive(PanelMain, true);
        NGUITools.SetActive(PanelHelp, false);
        NGUITools.SetActive(PanelStats, false);
    }
    public void OpenHelpMenu() {
        KillAnimations(PanelHelp.animation);
        ResetGameObjectToDefaultTransformValues(PanelHelp);
        NGUITools.SetActive(PanelHelp, true);
        NGUITools.SetActive(PanelMain, false);
        NGUITools.SetActive(PanelStats, false);        
    }
    
    
    /// <summary>
    /// Sets unit scale, identity rotation and zero local position, and ignores a null object.
    /// </summary>
    public static void ResetGameObjectToDefaultTransformValues(GameObject go) {
        if (go != null) {
            Transform trans = go.transform;
            trans.localScale = Vector3.one;
            trans.localRotation = Quaternion.identity;
            trans.localPosition = Vector3.zero;
        }
        
    }
    
    /// <summary>
    /// A null or idle Animation is ignored.
    /// </summary>
    public static void KillAnimations(Animation animComp) {
        if (animComp != null && animComp.isPlaying) {
            animComp.Stop();
        }
    }
}
