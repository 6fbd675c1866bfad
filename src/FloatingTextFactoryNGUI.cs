using UnityEngine;

/// <summary>
/// Makes new labels from the label prefab under the UI parent, for popups and tile values.
/// </summary>
public class FloatingTextFactoryNGUI : CoreMonoBehaviour {
	public GameObject LabelPrefab;
	public GameObject UiParent;

	public UILabel CreateNewFloatingText() {
		Transform prefabTransform = LabelPrefab.transform;
		GameObject labelGO = AttachmentHelpers.FindCreateAndAttachGameObject(LabelPrefab, UiParent, UiParent.name, prefabTransform.localPosition, prefabTransform.localRotation);
		return labelGO.GetComponent<UILabel>();
	}
}
