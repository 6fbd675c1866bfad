/*
 * Shows and hides a help panel. Opening resets this component's own object to a default local
 * transform and then activates it. Closing deactivates ParentForHierarchy and sends the
 * StartOrResumeGame message to GameMechanicObject. Awake only logs errors for unset references.
 */
using UnityEngine;

public class HelpPanel : CoreMonoBehaviour {
	
	public GameObject GameMechanicObject;
	public GameObject ParentForHierarchy;
	
	public GameObject MyRealGameObject {
		get {
			// Falls back to this component's own game object while MyGameObject is null. The
			// result is stored, so later reads reuse it.
			if (this.MyGameObject == null) {
				this.MyGameObject = this.gameObject;
			}
			return MyGameObject;
		}
	}
	
	private bool awakeexecuted;
	protected override void Awake() {
		base.Awake();
		Debug.Log("%%%%%%%%%%%%%%%%%%%%%%% AWAKE go:" + this.MyGameObject);
		this.awakeexecuted = true;
		if (GameMechanicObject == null) {
			Debug.LogError(this.gameObject.name + " - OnCloseButtonClickTarget is null and needs a target");
		}
		if (ParentForHierarchy == null) {
			Debug.LogError(this.gameObject.name + " - ParentForHierarchy pointer is null and needs a target");
		}
	}
	
	void OnCloseButtonClick() {
		Debug.Log("OnCloseButtonClick");
		NGUITools.SetActive(ParentForHierarchy, false);
		GameMechanicObject.SendMessage("StartOrResumeGame");
	}
	
	public void OpenMenuStuff() {
		Debug.Log("executed:" + this.awakeexecuted);
		if (this.MyGameObject == null) {
			Debug.Log("MyGameObject null, regular is:"+ this.gameObject);
		}
		MenusPanelManager.ResetGameObjectToDefaultTransformValues(this.MyRealGameObject);
		NGUITools.SetActive(this.MyRealGameObject, true);
	}
	
}
