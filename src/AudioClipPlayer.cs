using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays sound clips by the alias the mechanics know them under, through the AudioSource on this
/// object.
/// </summary>
public class AudioClipPlayer : CoreMonoBehaviour {

	[System.Serializable]
	public class AliasedClip {
		public string Alias;
		public AudioClip Clip;
	}

	public List<AliasedClip> Clips = new List<AliasedClip>();
	private AudioSource Source;

	protected override void Awake() {
		base.Awake();
		Source = GameObjectHelpers.FindOrCreateComponentOnGameObject<AudioSource>(MyGameObject);
	}

	public void PlaySoundByAlias(string alias) {
		AliasedClip found = Clips.Find(c => c.Alias == alias);
		if (found == null) {
			Debug.LogWarning("No sound clip for alias:" + alias);
			return;
		}
		Source.clip = found.Clip;
		Source.Play();
	}
}
