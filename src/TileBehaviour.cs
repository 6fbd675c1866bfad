using UnityEngine;

/// <summary>
/// One tile of the board: its type and board position, the visible model that shows it, and how it
/// answers presses, drags, selection, swaps and detonations.
/// </summary>
public class TileBehaviour : CoreMonoBehaviour {

	public delegate bool CanLinkToTileSig(TileBehaviour tile1, TileBehaviour tile2);

	public ETileType TileType;
	public int BoardPosX;
	public int BoardPosY;
	// free for the mechanic, math mode keeps the tile's value here
	public object TileExtraDataObj;
	public bool CanDoReplacementMoves = true;

	// set by the mechanic to re-roll a tile after it exploded, without it the tile stays a hole
	public System.Action<TileBehaviour, int> CustomRestoreTileAfterExplosion;
	// set by the mechanic to decide which tiles link, without it only tiles of one type do
	public CanLinkToTileSig CanLinkToTileDel;

	public TileVisibleProxy TileVisibleProxy { get; protected set; }
	public bool IsDoingFlipTween { get; protected set; }

	private int FlipTargetBoardPosX;
	private int FlipTargetBoardPosY;
	private bool IsInDrag;
	private bool IsSelected;
	private GameLogic ChainLogic;

	public bool CanLinkToTile(TileBehaviour other) {
		if (CanLinkToTileDel != null) {
			return CanLinkToTileDel(this, other);
		}
		return other != null && other.TileType == TileType;
	}

	/// <summary>
	/// A new model is made only when the tile has none or shows another type. Either way the tile
	/// can be hit again.
	/// </summary>
	public void SetTileType(ETileType newTileType) {
		TileType = newTileType;
		if (TileVisibleProxy == null || TileVisibleProxy.TileType != newTileType) {
			DestroyTileVisibleProxy();
			GameObject model = TheTileVisualPrefabFactory.Instance.CreateTileModelForTileType(newTileType);
			AttachmentHelpers.AttachToGameObject(model, MyGameObject, Vector3.zero, Quaternion.identity);
			TileVisibleProxy = GameObjectHelpers.FindOrCreateComponentOnGameObject<TileVisibleProxy>(model);
			TileVisibleProxy.TileType = newTileType;
			UpdateProxyDepth();
		}
		GetComponent<Collider>().enabled = true;
	}

	public void DestroyTileVisibleProxy() {
		if (TileVisibleProxy != null) {
			Destroy(TileVisibleProxy.gameObject);
			TileVisibleProxy = null;
		}
	}

	// a press starts a new chain, so the tile is in none yet
	public void TilePressed(GameLogic logic) {
		IsInDrag = false;
		UpdateProxyDepth();
	}

	public void TileAddedToDrag(int countInDrag) {
		if (ChainLogic == null) {
			ChainLogic = FindObjectOfType(typeof(GameLogic)) as GameLogic;
		}
		IsInDrag = true;
		UpdateProxyDepth();
	}

	// GameLogic drops a too-short or refused chain without a call to its tiles, so a tile that no
	// longer stands in the chain drops back by itself
	void LateUpdate() {
		if (IsInDrag && !ChainLogic.SelectedTilesInDrag.Contains(this)) {
			TileRemovedFromDrag();
		}
	}

	public void TileRemovedFromDrag() {
		IsInDrag = false;
		UpdateProxyDepth();
	}

	public void TileIsSelected(GameLogic logic) {
		IsSelected = true;
		UpdateProxyDepth();
	}

	public void TileIsUnSelected(GameLogic logic, ETileUnSelectReason reason) {
		IsSelected = false;
		UpdateProxyDepth();
	}

	// the model pops out while in a drag, sits forward while selected, and lies on the board otherwise
	private void UpdateProxyDepth() {
		if (TileVisibleProxy != null) {
			float depth = GameLogic.DisplayLayerZ_TilePresentation;
			if (IsInDrag) {
				depth = GameLogic.DisplaylayerZ_TileSelectedPopPresentation;
			} else if (IsSelected) {
				depth = GameLogic.DisplayLayerZ_TileSelectedPresentation;
			}
			Vector3 localPos = TileVisibleProxy.transform.localPosition;
			localPos.z = depth;
			TileVisibleProxy.transform.localPosition = localPos;
		}
	}

	/// <summary>
	/// Both tiles of a swap call this before either moves, so each records where the other stands.
	/// </summary>
	public void SetFlippingToNewPosition(TileBehaviour partner) {
		IsDoingFlipTween = true;
		FlipTargetBoardPosX = partner.BoardPosX;
		FlipTargetBoardPosY = partner.BoardPosY;
	}

	public void OnGoKitTweenCompleteFlipPositionNotification(AbstractTween tween) {
		BoardPosX = FlipTargetBoardPosX;
		BoardPosY = FlipTargetBoardPosY;
		IsDoingFlipTween = false;
	}

	// out of play until restored: nothing to see and nothing to hit
	public void Exploded(int detonationId) {
		IsInDrag = false;
		IsSelected = false;
		DestroyTileVisibleProxy();
		GetComponent<Collider>().enabled = false;
	}

	public void RestoreAfterExploded(int detonationId) {
		if (CustomRestoreTileAfterExplosion != null) {
			CustomRestoreTileAfterExplosion(this, detonationId);
		}
	}
}
