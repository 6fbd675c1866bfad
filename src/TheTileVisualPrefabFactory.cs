using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Makes the visible pieces of tiles from the prefabs set per tile type: the model that shows a
/// tile, on the board or in a UI row, and the particle of its detonation.
/// </summary>
public class TheTileVisualPrefabFactory : CoreMonoBehaviour {

	[System.Serializable]
	public class TileTypePrefabs {
		public ETileType TileType;
		public GameObject ModelPrefab;
		public GameObject DetonationParticlePrefab;
	}

	public static TheTileVisualPrefabFactory Instance { get; private set; }

	public List<TileTypePrefabs> PrefabsPerTileType = new List<TileTypePrefabs>();

	protected override void Awake() {
		base.Awake();
		Instance = this;
	}

	private TileTypePrefabs FindPrefabsForTileType(ETileType tileType) {
		TileTypePrefabs found = PrefabsPerTileType.Find(p => p.TileType == tileType);
		if (found == null) {
			Debug.LogError("No prefabs set for tile type:" + tileType);
		}
		return found;
	}

	public GameObject CreateTileModelForTileType(ETileType tileType) {
		TileTypePrefabs prefabs = FindPrefabsForTileType(tileType);
		if (prefabs == null) {
			return null;
		}
		return Instantiate(prefabs.ModelPrefab) as GameObject;
	}

	public GameObject CreateTileModelForTileTypeForUiDisplay(ETileType tileType, bool active) {
		GameObject model = CreateTileModelForTileType(tileType);
		if (model != null) {
			model.SetActive(active);
		}
		return model;
	}

	/// <summary>
	/// With cleanupWhenDone the particle destroys itself once it has played out.
	/// </summary>
	public GameObject CreateTileDetonationParticle(ETileType tileType, Vector3 position, bool cleanupWhenDone) {
		TileTypePrefabs prefabs = FindPrefabsForTileType(tileType);
		if (prefabs == null) {
			return null;
		}
		GameObject particleGO = Instantiate(prefabs.DetonationParticlePrefab, position, prefabs.DetonationParticlePrefab.transform.rotation) as GameObject;
		if (cleanupWhenDone) {
			GameObjectHelpers.FindOrCreateComponentOnGameObject<PollingParticleSystemCleanup>(particleGO);
		}
		return particleGO;
	}
}
