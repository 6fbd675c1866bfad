using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds the board's tiles in Start, after every Awake, so the mechanics have subscribed and a
/// difficulty has sized GameHolder.
/// </summary>
public class GameBoardCubeVisualizer : CoreMonoBehaviour {
	public GameBoardBehaviour GameHolder;
	public float TileSpacing = 1.1f;

	public System.Action<List<TileBehaviour>> CustomConfigureTilesForStart;
	public System.Action<List<TileBehaviour>> NotifyBoardTilesSetupComplete;

	protected override void Start() {
		base.Start();

		int sizeX = GameHolder.InitBoardSizeX;
		int sizeY = GameHolder.InitBoardSizeY;
		int tilesLayer = LayerMask.NameToLayer("Tiles");
		List<TileBehaviour> newTiles = new List<TileBehaviour>();

		for (int y = 0; y < sizeY; y++) {
			for (int x = 0; x < sizeX; x++) {
				GameObject tileGO = new GameObject("Tile_" + x + "_" + y);
				tileGO.layer = tilesLayer;
				tileGO.AddComponent<BoxCollider>();
				// centred on the holder, row 0 on top
				Vector3 localPos = new Vector3((x - (sizeX - 1) * 0.5f) * TileSpacing, ((sizeY - 1) * 0.5f - y) * TileSpacing, GameLogic.DisplayLayerZ_TilePresentation);
				AttachmentHelpers.AttachToGameObject(tileGO, GameHolder.gameObject, localPos, Quaternion.identity);

				TileBehaviour tile = tileGO.AddComponent<TileBehaviour>();
				tile.BoardPosX = x;
				tile.BoardPosY = y;
				newTiles.Add(tile);
			}
		}

		if (CustomConfigureTilesForStart != null) {
			CustomConfigureTilesForStart(newTiles);
		}
		if (NotifyBoardTilesSetupComplete != null) {
			NotifyBoardTilesSetupComplete(newTiles);
		}
	}
}
