/*
 * Holds the chosen difficulty, Hard by default, on a lazily created object kept across scene
 * loads. GetLevelTransferObject returns null until FindOrGetLevelTransferObject has run, and again
 * after CleanupLevelTransferObject, which destroys the holder so the next FindOrGet call creates a
 * new one with the default.
 */
using UnityEngine;

public class SequenceMatchingDifficulty : CoreMonoBehaviour {
	public enum EGameDifficulty { Easy, Medium, Hard };
	public EGameDifficulty Difficulty = EGameDifficulty.Hard;
	

	public static SequenceMatchingDifficulty GetLevelTransferObject() {
		return InternalTransfer;
	}
	
	private static SequenceMatchingDifficulty InternalTransfer = null;
	public static SequenceMatchingDifficulty FindOrGetLevelTransferObject() {		
		if (InternalTransfer == null) {
			GameObject go = new GameObject("SequenceMatchingDifficultyGo");
			DontDestroyOnLoad(go);
			InternalTransfer = go.AddComponent<SequenceMatchingDifficulty>();
		}
		return InternalTransfer;
	}
	
	public static void CleanupLevelTransferObject() {
		// Destroys the holder object with its component.
		if (InternalTransfer != null) {
			Object.Destroy(InternalTransfer.gameObject);
		}
		InternalTransfer = null;
	}
}
