/*
 * Starts game modes by name through Start and drives the returned GamePlayer through its Tile
 * lookup and text commands, checking which tiles may link, when a swap hands over board positions,
 * how an exploded tile leaves raycasts, chain link counts and board size.
 */
using System.Collections.Generic;
using SharedGameHelpers;
using UnityEngine;
using Xunit;

public class BoardRulesTests : WorldTest {

	[Fact]
	public void TilesLinkBySameTypeUnlessTheMechanicSetsARule() {
		GamePlayer timed = Start("timed");
		// As the asserts read it, the characters set the types of tiles (0,0), (1,0) and (2,0):
		// two of type 1, then type 2.
		SetBoard(timed, "112");
		Assert.True(timed.Tile(0, 0).CanLinkToTile(timed.Tile(1, 0)));
		Assert.False(timed.Tile(1, 0).CanLinkToTile(timed.Tile(2, 0)));

		// artery's rule: the bomb (Tile4) links with any type
		GamePlayer artery = Start("artery");
		SetBoard(artery, "142");
		Assert.True(artery.Tile(0, 0).CanLinkToTile(artery.Tile(1, 0)));
		Assert.True(artery.Tile(1, 0).CanLinkToTile(artery.Tile(2, 0)));
		// Linking does not carry through the bomb: types 1 and 2 each link to it but not to each
		// other.
		Assert.False(artery.Tile(0, 0).CanLinkToTile(artery.Tile(2, 0)));
	}

	[Fact]
	public void ASwapExchangesBoardPositionsOnlyWhenItsTweenCompletes() {
		GamePlayer player = Start("linkdist");
		TileBehaviour first = player.Tile(0, 0);
		TileBehaviour second = player.Tile(2, 1);
		Vector3 firstPosition = first.transform.position;

		player.Execute("tap 0 0");
		player.Execute("tap 2 1");
		Assert.True(first.IsDoingFlipTween && second.IsDoingFlipTween);
		// At 0.5 s the tween still runs and the tile still reports column 0; the further 0.3 s
		// lets it finish and trade places.
		player.Execute("wait 0.5");
		Assert.True(first.IsDoingFlipTween);
		Assert.Equal(0, first.BoardPosX);

		player.Execute("wait 0.3");
		Assert.False(first.IsDoingFlipTween || second.IsDoingFlipTween);
		Assert.Same(first, player.Tile(2, 1));
		Assert.Same(second, player.Tile(0, 0));
		Assert.True(second.transform.position == firstPosition);
	}

	[Fact]
	public void AnExplodedTileCantBeHitAndIsRestoredByTheMechanicOrStaysAHole() {
		GamePlayer player = Start("timed");
		TileBehaviour restored = player.Tile(0, 0);
		TileBehaviour hole = player.Tile(1, 0);
		// Clearing the restore callback on this tile alone is what makes it stay a hole.
		hole.CustomRestoreTileAfterExplosion = null;

		restored.Exploded(1);
		hole.Exploded(1);
		Assert.Null(restored.TileVisibleProxy);
		Assert.False(IsHit(restored));

		restored.RestoreAfterExploded(1);
		hole.RestoreAfterExploded(1);
		Assert.NotNull(restored.TileVisibleProxy);
		Assert.True(IsHit(restored));
		Assert.Null(hole.TileVisibleProxy);
		Assert.False(IsHit(hole));
	}

	/// <summary>
	/// A ray from the camera through the tile's own screen point counts only if the nearest
	/// collider on the Tiles layer belongs to this tile.
	/// </summary>
	private static bool IsHit(TileBehaviour tile) {
		Ray ray = Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(tile.transform.position));
		RaycastHit hit;
		return Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Tiles")) && hit.collider.gameObject == tile.gameObject;
	}

	[Fact]
	public void ChainSummaryCountsOrthogonalAndDiagonalLinks() {
		GamePlayer player = Start("timed");
		// Steps (0,0)-(1,0) and (2,1)-(2,2) are orthogonal, (1,0)-(2,1) and (2,2)-(3,3) diagonal,
		// giving 2 and 2.
		List<TileBehaviour> chain = new List<TileBehaviour> { player.Tile(0, 0), player.Tile(1, 0), player.Tile(2, 1), player.Tile(2, 2), player.Tile(3, 3) };

		TileChainSummaryInfo info = SharedLogic.GetChainSummaryInfo(chain);

		Assert.Equal(2, info.NumOrthoLinks);
		Assert.Equal(2, info.NumDiagLinks);
	}

	[Fact]
	public void TheBoardIsBuiltAtStartWithTheSizeSetInAwake() {
		Start("sequence", "easy");
		Assert.Equal(16, Object.FindObjectsOfType(typeof(TileBehaviour)).Length);

		// The 36 holds only if none of the first board's 16 tiles is still active, since
		// FindObjectsOfType counts every active one.
		Start("timed");
		Assert.Equal(36, Object.FindObjectsOfType(typeof(TileBehaviour)).Length);
	}
}
