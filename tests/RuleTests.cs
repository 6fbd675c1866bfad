/*
 * Pins down the rules the modes in JobTests rely on: how a drag chain grows and prunes, when a
 * chain or swap is refused, how earned flip-flops carry over, how sequence matches are ranked and
 * levels unlocked, how stats are kept per difficulty, and how a new math target is chosen. Most
 * tests set tiles or targets by hand and act through Hold, tap, drag and wait. They then read the
 * mechanics components, the line and junction lists and the captured console.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules, branches and error paths that the jobs rest on, through the scenes the start builds.
/// </summary>
public class RuleTests : WorldTest {

	[Fact]
	public void ADragLinksNeighboursAndDiagonalsAndPrunesWhenDraggedBack() {
		GamePlayer player = Start("timed");
		SetBoard(player, "1111", "1111", "1111");
		List<TileBehaviour> chain = player.Logic.SelectedTilesInDrag;

		// (0,0) to (1,1) is a diagonal link. (3,1) is two columns from (1,1), so it is ignored and
		// the chain stays at 2. (2,2) and then (3,1) are each diagonal neighbours, bringing it to
		// 4.
		Hold(player, 0, 0);
		Hold(player, 1, 1);
		Hold(player, 3, 1);
		Assert.Equal(2, chain.Count);
		Hold(player, 2, 2);
		Hold(player, 3, 1);
		Assert.Equal(4, chain.Count);
		// a segment per link and one to the pointer, a junction node per tile
		Assert.Equal(4, player.Logic.GR.Lines.Count);
		Assert.Equal(4, player.Logic.LineJunctionNodes.Count);
		Assert.Equal(Color.green, player.Logic.GR.Lines[0].LineColor);

		// Going back over (1,1) cuts everything after it. The chain is (0,0),(1,1), the last tile
		// sits at the pop depth, two junction nodes remain, the link turns red and the cut tile
		// (2,2) drops back to plain depth.
		Hold(player, 1, 1);
		Assert.Equal(new[] { player.Tile(0, 0), player.Tile(1, 1) }, chain);
		Assert.Equal(GameLogic.DisplaylayerZ_TileSelectedPopPresentation, player.Tile(1, 1).TileVisibleProxy.transform.localPosition.z);
		Assert.Equal(2, player.Logic.LineJunctionNodes.Count);
		Assert.Equal(Color.red, player.Logic.GR.Lines[0].LineColor);
		Assert.Equal(GameLogic.DisplayLayerZ_TilePresentation, player.Tile(2, 2).TileVisibleProxy.transform.localPosition.z);
	}

	[Fact]
	public void AChainTooShortOrOfAnotherTypeIsDropped() {
		GamePlayer player = Start("linkdist");
		SetBoard(player, "112");

		// The first two tiles are Tile1 and the third is Tile2, so the drag does not hold three of
		// one type. One frame after release nothing is locked, lines and nodes are cleared, the
		// failed sound plays and no score is added.
		player.Execute("drag 0 0 1 0 2 0");
		player.Step(1);

		Assert.False(player.Logic.BoardLockedForTileDetonation);
		Assert.Empty(player.Logic.GR.Lines);
		Assert.Empty(player.Logic.LineJunctionNodes);
		Assert.Contains("(sound: TileDetonationFailed)", Console.ToString());
		Assert.Contains("ScoreValue: 0", player.Show());
		// the dropped tiles lie back on the board, even after a later press elsewhere
		player.Execute("tap 2 0");
		Assert.Equal(GameLogic.DisplayLayerZ_TilePresentation, player.Tile(0, 0).TileVisibleProxy.transform.localPosition.z);
		Assert.Equal(GameLogic.DisplayLayerZ_TilePresentation, player.Tile(1, 0).TileVisibleProxy.transform.localPosition.z);
	}

	[Fact]
	public void MechanicsRefuseDetonationsAndSwaps() {
		GamePlayer math = Start("math");
		math.Execute("click HelpPanel OnCloseButtonClick");
		MathMatchingMechanics.MathSequenceHolder target = math.Logic.GetComponent<MathMatchingMechanics>().MathSequenceInfo;
		// Every tile in the target's count gets 0 except the first, which gets ValueToBuild + 1,
		// so their sum misses by one.
		int wrongSum = target.ValueToBuild + 1;
		for (int column = 0; column < target.NumberTilesToConstructValue; column++) {
			math.Tile(column, 0).TileExtraDataObj = new MathMatchingMechanics.MathMatchingTileExtraData(column == 0 ? wrongSum : 0);
		}
		// Substring keeps "drag" plus four characters per tile. For a two-tile target, 4 + 8 = 12
		// gives "drag 0 0 1 0", and the string covers at most four tiles.
		math.Execute("drag 0 0 1 0 2 0 3 0".Substring(0, 4 + 4 * target.NumberTilesToConstructValue));
		Assert.False(math.Logic.BoardLockedForTileDetonation);
		Assert.Contains("(sound: TileDetonationFailed)", Console.ToString());
		TileBehaviour mathTile = math.Tile(0, 0);
		// The refused tile is back at plain depth, and math mode also refuses a tap-tap swap, so
		// no flip tween starts.
		Assert.Equal(GameLogic.DisplayLayerZ_TilePresentation, mathTile.TileVisibleProxy.transform.localPosition.z);
		math.Execute("tap 0 0");
		math.Execute("tap 1 0");
		Assert.False(mathTile.IsDoingFlipTween);

		GamePlayer timed = Start("timed");
		// Timed mode refuses a swap once flip-flops reach 0. Artery mode refuses one between the
		// Tile4 at (0,0) and its Tile1 neighbour.
		timed.Logic.GetComponent<TimedMechanics>().FlipFlopsRemaining = 0;
		timed.Execute("tap 0 0");
		timed.Execute("tap 1 0");
		Assert.False(timed.Tile(0, 0).IsDoingFlipTween);

		GamePlayer artery = Start("artery");
		SetBoard(artery, "41");
		artery.Execute("tap 0 0");
		artery.Execute("tap 1 0");
		Assert.False(artery.Tile(0, 0).IsDoingFlipTween);
	}

	[Fact]
	public void EarnedFlipFlopsCarryTheRemainderAndTurnIntoScoreAtTheMaximum() {
		GamePlayer player = Start("timed");
		TimedMechanics timed = player.Logic.GetComponent<TimedMechanics>();
		// At two tiles per flip-flop, the five-tile chain earns two and carries one tile. The
		// three-tile chain raises the carry to four, worth two more, yet the count stays 5, the
		// carry ends at 0 and the score reaches 280.
		timed.TilesToDestroyToEarnNewFlipFlop = 2;
		SetBoard(player, "11111", "222");

		player.Execute("drag 0 0 1 0 2 0 3 0 4 0");
		player.Execute("wait 2");
		Assert.Equal(5, timed.FlipFlopsRemaining);
		Assert.Equal(1, timed.NextFlipFlopTilesDestroyed);

		player.Execute("drag 0 1 1 1 2 1");
		player.Execute("wait 2");
		Assert.Equal(5, timed.FlipFlopsRemaining);
		Assert.Equal(0, timed.NextFlipFlopTilesDestroyed);
		Assert.Contains("Score:280", player.Show());
	}

	[Fact]
	public void AnOrderedMatchScoresMoreThanAnUnorderedOneAndOtherChainsAreRefused() {
		GamePlayer player = Start("sequence");
		SequenceMatchingMechanics sequence = player.Logic.GetComponent<SequenceMatchingMechanics>();
		SequenceMatchingMechanics.SequenceHolder target = new SequenceMatchingMechanics.SequenceHolder();
		target.AddTileTypeToSequence(ETileType.Tile1);
		target.AddTileTypeToSequence(ETileType.Tile2);
		target.AddTileTypeToSequence(ETileType.Tile2);
		// The target is Tile1, Tile2, Tile2. Row 0 (122) matches it in order and row 1 (221) holds
		// the same types in another order. Row 2 (112) has the wrong counts, and the first two
		// tiles of row 1 are too few.
		SetBoard(player, "122", "221", "112");
		List<TileBehaviour> row = new List<TileBehaviour> { player.Tile(0, 1), player.Tile(1, 1), player.Tile(2, 1) };

		Assert.Equal(SequenceMatchingMechanics.ESequenceMatchType.OrderedMatch, target.GetMatchTypeForGroup(new List<TileBehaviour> { player.Tile(0, 0), player.Tile(1, 0), player.Tile(2, 0) }));
		Assert.Equal(SequenceMatchingMechanics.ESequenceMatchType.UnorderedMatch, target.GetMatchTypeForGroup(row));
		Assert.Equal(SequenceMatchingMechanics.ESequenceMatchType.NoMatch, target.GetMatchTypeForGroup(new List<TileBehaviour> { player.Tile(0, 2), player.Tile(1, 2), player.Tile(2, 2) }));
		Assert.Equal(SequenceMatchingMechanics.ESequenceMatchType.NoMatch, target.GetMatchTypeForGroup(row.GetRange(0, 2)));

		// Dragging row 2 is refused and leaves the board unlocked. Dragging row 1 scores 100 with
		// a Good Match label, half the 200 an ordered match earns in JobTests.
		player.Execute("click HelpPanel OnCloseButtonClick");
		sequence.SequenceInfo = target;
		player.Execute("drag 0 2 1 2 2 2");
		Assert.False(player.Logic.BoardLockedForTileDetonation);
		player.Execute("drag 0 1 1 1 2 1");
		player.Execute("wait 2");
		Assert.Equal(100, sequence.GameStats.CurrentScore);
		Assert.Contains("FloatingLabel: Good Match!", player.Show());
	}

	[Fact]
	public void ThreeMatchesBelowLevelFiveUnlockTheNextLevel() {
		GamePlayer player = Start("sequence");
		SequenceMatchingMechanics sequence = player.Logic.GetComponent<SequenceMatchingMechanics>();
		player.Execute("click HelpPanel OnCloseButtonClick");
		// Starting from one completed sequence, each pass sets the target to the exact types of
		// one row, so both drags are ordered matches. The first brings the count to two at level
		// 1, and the second to three, which raises the level to 2 and resets the count.
		sequence.GameStats.LevelCompletedSequences = 1;
		SetBoard(player, "12", "34");
		for (int match = 0; match < 2; match++) {
			sequence.SequenceInfo = new SequenceMatchingMechanics.SequenceHolder();
			sequence.SequenceInfo.AddTileTypeToSequence(player.Tile(0, match).TileType);
			sequence.SequenceInfo.AddTileTypeToSequence(player.Tile(1, match).TileType);
			player.Execute("drag 0 " + match + " 1 " + match);
			player.Execute("wait 1.5");
			Assert.Equal(match == 0 ? 1 : 2, sequence.GameStats.CurrentPlayerLevel);
		}
		Assert.Equal(0, sequence.GameStats.LevelCompletedSequences);
		Assert.Contains("LevelSequenceCompletion: Lv.2 - 0/3", player.Show());
		// The unlock text is on screen half a second after the count reset.
		player.Execute("wait 0.5");
		Assert.Contains("Unlocked Level 2!", player.Show());
	}

	[Fact]
	public void StatsAreKeptPerDifficultyAndReloadedOnResumeAndRestart() {
		GamePlayer player = Start("sequence", "easy");
		SequenceMatchingMechanics sequence = player.Logic.GetComponent<SequenceMatchingMechanics>();
		// Easy gives three-tile targets.
		Assert.Equal(3, sequence.SequenceInfo.SequenceSize());
		sequence.GameStats.CurrentScore = 400;
		sequence.GameStats.CurrentPlayerLevel = 3;
		// RequestSaveStats writes 400 under the Easy key, and after the score is zeroed, resume
		// reads it back.
		player.Execute("click GameLogic RequestSaveStats");
		Assert.Equal(400, PlayerPrefs.GetInt("Easy_SeqMatch_Score", 0));
		sequence.GameStats.CurrentScore = 0;
		player.Execute("resume");
		Assert.Equal(400, sequence.GameStats.CurrentScore);

		// A hard start has its own score of 0, a start without a difficulty is at level 1, and a
		// new easy start reloads level 3.
		Assert.Equal(0, Start("sequence", "hard").Logic.GetComponent<SequenceMatchingMechanics>().GameStats.CurrentScore);
		Assert.Equal(1, Start("sequence").Logic.GetComponent<SequenceMatchingMechanics>().GameStats.CurrentPlayerLevel);
		Assert.Equal(3, Start("sequence", "easy").Logic.GetComponent<SequenceMatchingMechanics>().GameStats.CurrentPlayerLevel);
	}

	[Fact]
	public void AfterAMatchTheNewMathTargetIsBuiltFromTheRefilledBoard() {
		GamePlayer player = Start("math");
		MathMatchingMechanics math = player.Logic.GetComponent<MathMatchingMechanics>();
		player.Execute("click HelpPanel OnCloseButtonClick");
		// With the tile count fixed rather than random and only (0,0) to (3,0) active, a two-tile
		// target equal to the sum of (0,0) and (1,0) is met by dragging that pair.
		math.RandomizeTileCountForValue = false;
		// only four tiles stay in play, so the new target takes the two that explode
		foreach (TileBehaviour tile in (TileBehaviour[])Object.FindObjectsOfType(typeof(TileBehaviour))) {
			tile.gameObject.SetActive(tile.BoardPosY == 0 && tile.BoardPosX < 4);
		}
		math.MathSequenceInfo = new MathMatchingMechanics.MathSequenceHolder();
		math.MathSequenceInfo.NumberTilesToConstructValue = 2;
		// ValuesUsedToBuild gets two zero entries to match the two-tile count.
		math.MathSequenceInfo.ValuesUsedToBuild.AddRange(new int[2]);
		math.MathSequenceInfo.ValueToBuild = ((MathMatchingMechanics.MathMatchingTileExtraData)player.Tile(0, 0).TileExtraDataObj).TileValue
			+ ((MathMatchingMechanics.MathMatchingTileExtraData)player.Tile(1, 0).TileExtraDataObj).TileValue;

		player.Execute("drag 0 0 1 0");
		player.Execute("wait 2");

		// The new target lists four tiles, and each recorded value equals that tile's current
		// value.
		MathMatchingMechanics.MathSequenceHolder newTarget = math.MathSequenceInfo;
		Assert.Equal(4, newTarget.TilesUsedToBuild.Count);
		for (int i = 0; i < 4; i++) {
			Assert.Equal(newTarget.ValuesUsedToBuild[i], ((MathMatchingMechanics.MathMatchingTileExtraData)newTarget.TilesUsedToBuild[i].TileExtraDataObj).TileValue);
		}
	}
}
