/*
 * Drives each game mode through a GamePlayer made by Start. SetBoard or SetValues fixes the tiles,
 * and Execute replays tap, drag, wait, key and click commands. The asserts then read the mode's
 * mechanics component, the tile proxies, the text from Show and the sound lines captured in
 * Console. Every test gets a fresh world and its own temporary PlayerPrefs file, so saved stats
 * carry only between Start calls inside one test. The helpers at the end write math tile values
 * and build math and sequence targets, which a test plants in place of the random ones.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job of shared/JOBS.md, through the scene the start builds, with the start's commands.
/// </summary>
public class JobTests : WorldTest {

	[Fact]
	public void LinkAndDetonate() {
		GamePlayer player = Start("timed");
		SetBoard(player, "1112");

		// The drag covers the three Tile1 tiles of the top row and stops before the Tile2 at
		// column 3. Releasing it locks the board while the tiles detonate.
		player.Execute("drag 0 0 1 0 2 0");
		Assert.True(player.Logic.BoardLockedForTileDetonation);
		// At 0.6 seconds the linked tiles have lost their visible proxies, and three particle
		// systems exist, matching the three tiles.
		player.Execute("wait 0.6");
		Assert.Null(player.Tile(0, 0).TileVisibleProxy);
		Assert.Equal(3, Object.FindObjectsOfType(typeof(ParticleSystem)).Length);

		// By two seconds in all, the board is unlocked, refilled tiles carry proxies again, the
		// chain list is empty and the score shows 30.
		player.Execute("wait 1.4");
		Assert.False(player.Logic.BoardLockedForTileDetonation);
		Assert.NotNull(player.Tile(0, 0).TileVisibleProxy);
		Assert.NotNull(player.Tile(2, 0).TileVisibleProxy);
		Assert.Empty(player.Logic.SelectedTilesInDrag);
		Assert.Contains("Score:30", player.Show());
	}

	[Fact]
	public void SelectAndSwap() {
		GamePlayer player = Start("linkdist");
		TileBehaviour tile = player.Tile(1, 1);

		// One tap raises the tile's proxy to the selected depth, and a second tap on the same tile
		// lowers it back.
		player.Execute("tap 1 1");
		Assert.Equal(GameLogic.DisplayLayerZ_TileSelectedPresentation, tile.TileVisibleProxy.transform.localPosition.z);
		player.Execute("tap 1 1");
		Assert.Equal(GameLogic.DisplayLayerZ_TilePresentation, tile.TileVisibleProxy.transform.localPosition.z);

		// Tapping (1,1) then (4,3) swaps them, and after a second the same TileBehaviour object
		// sits at (4,3). The swap also scores 5 and logs the flip-flop sound.
		player.Execute("tap 1 1");
		player.Execute("tap 4 3");
		player.Execute("wait 1");
		Assert.Same(tile, player.Tile(4, 3));
		Assert.Contains("ScoreValue: 5", player.Show());
		Assert.Contains("(sound: TileFlipFlopStarted)", Console.ToString());
	}

	[Fact]
	public void ArteryDefense() {
		GamePlayer player = Start("artery");
		ArteryDefenseMechanics artery = player.Logic.GetComponent<ArteryDefenseMechanics>();
		// Row 0 is five Tile1, row 1 is a Tile4 then four Tile1, and row 2 is a Tile2 then a
		// Tile3.
		SetBoard(player, "11111", "41111", "23");

		// Ten seconds of play bring one enemy. Swapping the two row-2 tiles then spends a
		// flip-flop, leaving 4.
		player.Execute("wait 10");
		Assert.Equal(1, artery.ArteryEnemiesCount);
		player.Execute("tap 0 2");
		player.Execute("tap 1 2");
		player.Execute("wait 1");
		Assert.Equal(4, artery.FlipFlopsRemaining);

		// The ten-tile chain runs along row 0 and back along row 1, ending on the Tile4 at (0,1).
		// Three seconds later the enemy is gone, blockage life reads 4 and flip-flops are back at
		// 5.
		player.Execute("drag 0 0 1 0 2 0 3 0 4 0 4 1 3 1 2 1 1 1 0 1");
		player.Execute("wait 3");
		Assert.Equal(0, artery.ArteryEnemiesCount);
		Assert.Equal(4, artery.ArteryBlockLife);
		Assert.Equal(5, artery.FlipFlopsRemaining);
		Assert.Contains("Blockage Life:4", player.Show());
		// Remaining time must be under 170, which is 180 less the first ten-second wait.
		Assert.True(artery.RemainingGameTimeSeconds < 180f - 10f);
	}

	[Fact]
	public void Timed() {
		GamePlayer player = Start("timed");
		TimedMechanics timed = player.Logic.GetComponent<TimedMechanics>();
		SetBoard(player, "111");

		// Swapping (5,5) with (5,4) spends one flip-flop before the three-tile chain. Afterwards 2
		// remain and the earn counter holds the 3 destroyed tiles.
		player.Execute("tap 5 5");
		player.Execute("tap 5 4");
		player.Execute("wait 1");
		player.Execute("drag 0 0 1 0 2 0");
		player.Execute("wait 2");

		Assert.Equal(2, timed.FlipFlopsRemaining);
		Assert.Equal(3, timed.NextFlipFlopTilesDestroyed);
		// The chain's two orthogonal links add 20 to the exploded link distance.
		Assert.Equal(20f, timed.TotalLinkDistExploded);
		string screen = player.Show();
		Assert.Contains("Score:30", screen);
		Assert.Contains("Time:56", screen);
	}

	[Fact]
	public void LinkDistanceScoring() {
		GamePlayer player = Start("linkdist");
		SetBoard(player, "122", "211");

		// one diagonal (20 points) and one orthogonal (10 points) link
		player.Execute("drag 0 0 1 1 2 1");
		player.Execute("wait 1.5");

		string screen = player.Show();
		Assert.Contains("ScoreValue: 30", screen);
		// The shown 24.1 is 10 for the orthogonal link plus about 14.1 for the diagonal one (ten
		// times the square root of two), unlike the round 20 the score gives that diagonal.
		Assert.Contains("LinkDistanceValue: 24.1", screen);
		Assert.Contains("TimeValue: 1:58", screen);
		Assert.Contains("FloatingLabel: +30", screen);
		Assert.Contains("(sound: TileDetonation)", Console.ToString());
	}

	[Fact]
	public void MathMatching() {
		GamePlayer player = Start("math");
		MathMatchingMechanics math = player.Logic.GetComponent<MathMatchingMechanics>();
		// Closing the help panel first lets the board take input.
		player.Execute("click HelpPanel OnCloseButtonClick");
		// The displayer binds 36 tiles to value labels, and entry 7's label text must equal its
		// tile's value.
		Assert.Equal(36, math.TileValueDisplayer.BoardTileAndValueLabelBinder.Count);
		MathMatchingUiTileDisplayer.TileAndLabelHolder shown = math.TileValueDisplayer.BoardTileAndValueLabelBinder[7];
		Assert.Equal(Value(shown.TileComp).ToString(), shown.LabelTileValue.text);
		// Row 0 becomes 3, 4, 5 and the target is 7 from two tiles. Holding (0,0) then (1,0)
		// therefore builds 3 + 4 = 7, so the link turns green and the label writes out the sum.
		SetValues(player, 3, 4, 5);
		math.MathSequenceInfo = Target(math, 2, 7);

		Hold(player, 0, 0);
		Hold(player, 1, 0);
		Assert.Equal(Color.green, player.Logic.GR.Lines[0].LineColor);
		Assert.Equal("3 + 4 = 7", math.TileValueDisplayer.CurrentValueLabel.text);
		// After 0.6 seconds the label's scale is back at one.
		player.Execute("wait 0.6");
		Assert.Equal(Vector3.one, math.TileValueDisplayer.CurrentValueLabel.transform.localScale);
		// Releasing the button ends the drag. 2.5 seconds later the score is 200 with one
		// completed sequence.
		Input.SetMouse(Input.mousePosition, false);
		player.Execute("wait 2.5");

		Assert.Equal(200, math.GameStats.CurrentScore);
		Assert.Equal(1, math.GameStats.TotalCompletedSequences);
		Assert.Contains("FloatingLabel: Great Job!", player.Show());

		// Key s swaps in a new target object. Key d changes the values of tiles (3,5), (4,5) and
		// (5,5), which are folded here into one number by powers of ten.
		MathMatchingMechanics.MathSequenceHolder before = math.MathSequenceInfo;
		player.Execute("key s");
		Assert.NotSame(before, math.MathSequenceInfo);
		int valueBefore = Value(player.Tile(5, 5)) + 10 * Value(player.Tile(4, 5)) + 100 * Value(player.Tile(3, 5));
		player.Execute("key d");
		Assert.NotEqual(valueBefore, Value(player.Tile(5, 5)) + 10 * Value(player.Tile(4, 5)) + 100 * Value(player.Tile(3, 5)));
	}

	[Fact]
	public void SequenceMatching() {
		GamePlayer player = Start("sequence");
		SequenceMatchingMechanics sequence = player.Logic.GetComponent<SequenceMatchingMechanics>();
		// The top row is set to Tile1, Tile2, Tile2 and the target to the same order, so the drag
		// is an ordered match worth 200 with a Perfect Match label.
		player.Execute("click HelpPanel OnCloseButtonClick");
		SetBoard(player, "122");
		sequence.SequenceInfo = Target(ETileType.Tile1, ETileType.Tile2, ETileType.Tile2);

		player.Execute("drag 0 0 1 0 2 0");
		player.Execute("wait 2");

		Assert.Equal(200, sequence.GameStats.CurrentScore);
		Assert.Equal(Vector3.one, sequence.UiBridge.LabelScoreValue.transform.localScale);
		// The next target has five tiles, and the level line reads one of three sequences done.
		Assert.Equal(5, sequence.SequenceInfo.SequenceSize());
		string screen = player.Show();
		Assert.Contains("FloatingLabel: Perfect Match!", screen);
		Assert.Contains("LevelSequenceCompletion: Lv.1 - 1/3", screen);
		Assert.Contains("Target row: Tile", screen);

		// Key s replaces the target, and key g shows a Good Match label within 0.6 seconds. After
		// key d, tile (0,0) again has a proxy at unit scale 0.8 seconds later.
		SequenceMatchingMechanics.SequenceHolder before = sequence.SequenceInfo;
		player.Execute("key s");
		Assert.NotSame(before, sequence.SequenceInfo);
		player.Execute("key g");
		player.Execute("wait 0.6");
		Assert.Contains("FloatingLabel: Good Match!", player.Show());
		player.Execute("key d");
		player.Execute("wait 0.8");
		Assert.NotNull(player.Tile(0, 0).TileVisibleProxy);
		Assert.Equal(Vector3.one, player.Tile(0, 0).TileVisibleProxy.transform.localScale);
	}

	[Fact]
	public void SequenceMatchingOrderedRowFliesACopyOfEachMatchingTile() {
		GamePlayer player = Start("sequence");
		SequenceMatchingUiTileDisplayer row = player.Logic.GetComponent<SequenceMatchingMechanics>().SequenceTileDisplayer;
		player.Execute("click HelpPanel OnCloseButtonClick");
		SetBoard(player, "12");
		// The ordered display shows one model per target tile with no counts, so a two-tile target
		// puts two Tile models at the scene root after one frame.
		row.TileDisplayMethod = SequenceMatchingUiTileDisplayer.ETileDisplayMethod.ShowExpandedOrderedNoCounts;
		row.SetupForNewSequence(Target(ETileType.Tile1, ETileType.Tile2));
		player.Step(1);
		Assert.Equal(2, ModelsOffBoard());

		// Holding each matching tile adds a flying copy, making four. 0.6 seconds later the copies
		// are gone and the row's two remain.
		Hold(player, 0, 0);
		Hold(player, 1, 0);
		Assert.Equal(4, ModelsOffBoard());
		player.Execute("wait 0.6");
		Assert.Equal(2, ModelsOffBoard());
	}

	// the tile models outside the board: the target row's and the copies flying to it
	private static int ModelsOffBoard() {
		int count = 0;
		foreach (MeshRenderer model in (MeshRenderer[])Object.FindObjectsOfType(typeof(MeshRenderer))) {
			// Any parent-less renderer whose name starts with Tile is counted, whatever object it
			// belongs to.
			if (model.transform.parent == null && model.name.StartsWith("Tile")) {
				count++;
			}
		}
		return count;
	}

	[Fact]
	public void DifficultyAndSavedStats() {
		// Medium gives 25 tiles and four-tile targets. Pausing saves the score, and a second
		// medium Start reads 300 back from the same PlayerPrefs file.
		GamePlayer player = Start("sequence", "medium");
		SequenceMatchingMechanics sequence = player.Logic.GetComponent<SequenceMatchingMechanics>();
		Assert.Equal(25, Object.FindObjectsOfType(typeof(TileBehaviour)).Length);
		Assert.Equal(4, sequence.SequenceInfo.SequenceSize());
		sequence.GameStats.CurrentScore = 300;
		player.Execute("pause");

		sequence = Start("sequence", "medium").Logic.GetComponent<SequenceMatchingMechanics>();
		Assert.Equal(300, sequence.GameStats.CurrentScore);
	}

	[Fact]
	public void HelpAndPause() {
		GamePlayer player = Start("sequence");
		SequenceMatchingMechanics sequence = player.Logic.GetComponent<SequenceMatchingMechanics>();
		TileBehaviour first = player.Tile(0, 0);
		// Before the help panel is closed, the tap-tap swap does nothing, so (0,0) still holds the
		// same tile.
		player.Execute("tap 0 0");
		player.Execute("tap 1 0");
		player.Execute("wait 1");
		Assert.Same(first, player.Tile(0, 0));

		// Closing the panel removes it and game time runs. Clicking the HUD brings the panel back,
		// blocks board input and freezes the clock, which the exact time match checks.
		player.Execute("click HelpPanel OnCloseButtonClick");
		Assert.False(GameObject.FindObjectOfType(typeof(HelpPanel)));
		player.Execute("wait 1");
		float playedTime = sequence.GameStats.GameTimeSeconds;
		Assert.True(playedTime > 0.9f);

		player.Execute("click Hud");
		Assert.True(GameObject.FindObjectOfType(typeof(HelpPanel)));
		Assert.False(player.Logic.IsBoardAcceptingInput());
		player.Execute("wait 1");
		Assert.Equal(playedTime, sequence.GameStats.GameTimeSeconds);

		player.Execute("click HelpPanel OnCloseButtonClick");
		Assert.True(player.Logic.IsBoardAcceptingInput());

		// Math mode reopens help from the HUD the same way.
		GamePlayer math = Start("math");
		math.Execute("click HelpPanel OnCloseButtonClick");
		math.Execute("click Hud");
		Assert.True(GameObject.FindObjectOfType(typeof(HelpPanel)));
		Assert.False(math.Logic.IsBoardAcceptingInput());
	}

	[Fact]
	public void Menus() {
		GamePlayer player = Start("sequence");
		MenusPanelManager menus = (MenusPanelManager)GameObject.FindObjectOfType(typeof(MenusPanelManager));
		// PanelMain is moved off centre and set playing a blank SlideIn clip. The asserts then
		// show that OpenGameMenu recentres it, stops the animation and leaves only the main panel
		// active.
		menus.PanelMain.transform.localPosition = new Vector3(3f, 2f, 1f);
		menus.PanelMain.animation.AddClip(new AnimationClip(), "SlideIn");
		menus.PanelMain.animation.Play("SlideIn");

		player.Execute("click Menus OpenGameMenu");
		Assert.True(menus.PanelMain.activeSelf);
		Assert.False(menus.PanelHelp.activeSelf || menus.PanelStats.activeSelf);
		Assert.Equal(Vector3.zero, menus.PanelMain.transform.localPosition);
		Assert.False(menus.PanelMain.animation.isPlaying);

		// OpenHelpMenu leaves the help panel as the only active one.
		player.Execute("click Menus OpenHelpMenu");
		Assert.True(menus.PanelHelp.activeSelf);
		Assert.False(menus.PanelMain.activeSelf || menus.PanelStats.activeSelf);
	}

	[Fact]
	public void BackButtonQuits() {
		GamePlayer player = Start("sequence");
		player.Logic.GetComponent<SequenceMatchingMechanics>().GameStats.CurrentScore = 100;

		// Escape quits and saves, and with no difficulty passed the score is stored under the Hard
		// key.
		player.Execute("key escape");

		Assert.True(player.HasQuit);
		Assert.Equal(100, PlayerPrefs.GetInt("Hard_SeqMatch_Score", 0));
	}

	/// <summary>
	/// Gives each first-row tile, from column 0 on, new math extra data holding the matching value.
	/// The board needs at least as many columns as values.
	/// </summary>
	private static void SetValues(GamePlayer player, params int[] firstRowValues) {
		for (int column = 0; column < firstRowValues.Length; column++) {
			TileBehaviour tile = player.Tile(column, 0);
			tile.TileExtraDataObj = new MathMatchingMechanics.MathMatchingTileExtraData(firstRowValues[column]);
		}
	}

	/// <summary>
	/// Throws if the tile's extra data is missing or is not math data.
	/// </summary>
	private static int Value(TileBehaviour tile) {
		return ((MathMatchingMechanics.MathMatchingTileExtraData)tile.TileExtraDataObj).TileValue;
	}

	// x + x = value, as CreateNewMathSequence builds it
	private static MathMatchingMechanics.MathSequenceHolder Target(MathMatchingMechanics math, int count, int value) {
		// Each of the count terms starts at 0 with a plus sign. The displayer is set up here,
		// while the caller assigns the holder to MathSequenceInfo.
		MathMatchingMechanics.MathSequenceHolder target = new MathMatchingMechanics.MathSequenceHolder();
		target.NumberTilesToConstructValue = count;
		target.ValueToBuild = value;
		for (int i = 0; i < count; i++) {
			target.ValuesUsedToBuild.Add(0);
			target.HackOperationsString.Add("+");
		}
		math.TileValueDisplayer.SetupForNewSequence(target);
		return target;
	}

	/// <summary>
	/// Adds the types in the given order, and no displayer is set up for the result.
	/// </summary>
	private static SequenceMatchingMechanics.SequenceHolder Target(params ETileType[] order) {
		SequenceMatchingMechanics.SequenceHolder target = new SequenceMatchingMechanics.SequenceHolder();
		foreach (ETileType tileType in order) {
			target.AddTileTypeToSequence(tileType);
		}
		return target;
	}
}
