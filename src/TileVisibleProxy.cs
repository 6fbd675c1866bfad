using UnityEngine;

/// <summary>
/// The visible model of a tile, a child of the tile; TileType is the type it shows.
/// </summary>
public class TileVisibleProxy : CoreMonoBehaviour {
	public ETileType TileType;
	public float SpawnScaleUpTime = 0.35f;

	public void PlayTileSpawnInScaleUp() {
		Transform proxyTransform = transform;
		Vector3 fullScale = proxyTransform.localScale;
		proxyTransform.localScale = Vector3.zero;
		Tween scaleUp = new Tween(proxyTransform, SpawnScaleUpTime, new TweenConfig().scale(fullScale).setEaseType(EaseType.QuadOut));
		Go.addTween(scaleUp);
		scaleUp.play();
	}
}
