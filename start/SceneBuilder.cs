/*
 * Builds a mode's scene in code. Build makes an inactive prefab holder and an inactive root, then
 * the cameras, the UI root and its floating-text factory, the board, the tile visual factory and
 * GameLogic with its sound player. After these come the mode's mechanic and its HUD, assembled by
 * BuildMath, BuildSequence or inline. The root is activated last, so every component wakes with
 * its fields already set. The static fields carry the shared objects between the helper methods
 * during one Build, and the next Build replaces them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Does what a mode's Unity scene did: builds its objects under an inactive root, sets the fields the
/// inspector set, then activates the root. Art and sound are blank placeholders: a unit model per
/// tile type, a particle that lives one second, an empty clip per sound alias.
/// </summary>
public static class SceneBuilder {
	/// <summary>
	/// The names Build and Program accept.
	/// </summary>
	public static readonly string[] Modes = { "artery", "timed", "linkdist", "math", "sequence" };
	/// <summary>
	/// Each alias gets a clip, so PlaySoundByAlias finds one for each of these instead of logging a
	/// warning.
	/// </summary>
	private static readonly string[] SoundAliases = { "TileFlipFlopStarted", "TileAddedToDrag", "TileRemovedFromDrag", "TileDetonation", "TileDetonationFailed", "SequenceMatchSuccess" };
	/// <summary>
	/// Tile6 is in no pool. Each mechanic gets its own copy of this list.
	/// </summary>
	private static readonly List<ETileType> TilesToUse = new List<ETileType> { ETileType.Tile1, ETileType.Tile2, ETileType.Tile3, ETileType.Tile4, ETileType.Tile5 };

	/// <summary>
	/// Set by Build before the helpers that read it run; Make(name, Root) needs Root to exist
	/// first.
	/// </summary>
	private static GameObject Root;
	private static GameObject PrefabHolder;
	private static Camera MainCamera;
	private static Camera UICamera;
	private static GameObject UiRoot;
	private static GameObject LabelPrefab;
	private static FloatingTextFactoryNGUI FloatingText;

	/// <summary>
	/// difficulty (easy, medium, hard or null) reaches sequence mode as a menu scene would hand it on.
	/// </summary>
	public static GameLogic Build(string mode, string difficulty) {
		// Program checks the mode too; direct callers get this exception instead.
		if (Array.IndexOf(Modes, mode) < 0) {
			throw new ArgumentException("unknown mode: " + mode + " (one of " + string.Join(", ", Modes) + ")");
		}
		// a prefab is an active object under an inactive holder: out of the scene until cloned
		PrefabHolder = new GameObject("Prefabs");
		// Objects under this inactive holder are not found by FindObjectsOfType, so Show and Click
		// never see prefabs.
		PrefabHolder.SetActive(false);
		Root = new GameObject(mode + " scene");
		// Kept inactive until every field below is set.
		Root.SetActive(false);

		// Tagged MainCamera so Camera.main returns it for GamePlayer's screen points.
		MainCamera = MakeCamera("Main Camera", new Vector3(0f, 0.5f, -10f), 5f);
		MainCamera.gameObject.tag = "MainCamera";
		// The UI camera and the UI root sit at x 1000, well away from the board in world space.
		UICamera = MakeCamera("UI Camera", new Vector3(1000f, 0f, -10f), 1f);
		UiRoot = Make("UI", Root);
		UiRoot.transform.position = new Vector3(1000f, 0f, 0f);
		// FloatingTextFactoryNGUI clones this label under UiRoot for each popup or tile value.
		LabelPrefab = Make("FloatingLabel", PrefabHolder);
		LabelPrefab.AddComponent<UILabel>();
		FloatingText = Make("FloatingTextFactory", Root).AddComponent<FloatingTextFactoryNGUI>();
		FloatingText.LabelPrefab = LabelPrefab;
		FloatingText.UiParent = UiRoot;

		GameObject boardGO = Make("GameBoard", Root);
		GameBoardCubeVisualizer visualizer = boardGO.AddComponent<GameBoardCubeVisualizer>();
		// The holder's size fields start at 6x6; the visualizer reads them in Start.
		visualizer.GameHolder = boardGO.AddComponent<GameBoardBehaviour>();

		TheTileVisualPrefabFactory factory = Make("TileVisualFactory", Root).AddComponent<TheTileVisualPrefabFactory>();
		// Every enum value gets prefabs, Tile6 included, so a lookup by any tile type finds an
		// entry.
		foreach (ETileType tileType in Enum.GetValues(typeof(ETileType))) {
			TheTileVisualPrefabFactory.TileTypePrefabs prefabs = new TheTileVisualPrefabFactory.TileTypePrefabs();
			prefabs.TileType = tileType;
			// Named after the type, so clones are named like Tile3(Clone); GamePlayer.Show relies
			// on the "Tile" prefix to find target row models.
			prefabs.ModelPrefab = Make(tileType.ToString(), PrefabHolder);
			prefabs.ModelPrefab.AddComponent<MeshRenderer>();
			prefabs.DetonationParticlePrefab = Make(tileType + "Detonation", PrefabHolder);
			prefabs.DetonationParticlePrefab.AddComponent<ParticleSystem>();
			factory.PrefabsPerTileType.Add(prefabs);
		}

		GameObject logicGO = Make("GameLogic", Root);
		GameLogic logic = logicGO.AddComponent<GameLogic>();
		logic.BoardHolderforNow = visualizer.GameHolder;
		logic.Liney = logicGO.AddComponent<LineRenderer>();
		logic.GR = Make("LinkLines", logicGO).AddComponent<TestLinkDrawer>();
		logic.LineJunctionNodePrefab = Make("LineJunctionNode", PrefabHolder);
		logic.LineJunctionNodePrefab.AddComponent<MeshRenderer>();
		// Each junction node is a third of unit size.
		logic.LineJunctionNodePrefab.transform.localScale = Vector3.one * 0.3f;
		AudioClipPlayer audioPlayer = logicGO.AddComponent<AudioClipPlayer>();
		foreach (string alias in SoundAliases) {
			AudioClipPlayer.AliasedClip aliasedClip = new AudioClipPlayer.AliasedClip();
			aliasedClip.Alias = alias;
			// An empty clip named after its alias.
			aliasedClip.Clip = new AudioClip();
			aliasedClip.Clip.name = alias;
			audioPlayer.Clips.Add(aliasedClip);
		}
		Make("BackButton", Root).AddComponent<AndroidKeyInputHandler>();

		// Each branch gives its mechanic the board's tile creator and a pool from TilesToUse.
		if (mode == "artery") {
			ArteryDefenseMechanics artery = logicGO.AddComponent<ArteryDefenseMechanics>();
			artery.BoardTileCreator = visualizer;
			// the bomb (Tile4) is placed by the mechanic itself
			artery.TilesToUse = new List<ETileType> { ETileType.Tile1, ETileType.Tile2, ETileType.Tile3, ETileType.Tile5 };
		} else if (mode == "timed") {
			TimedMechanics timed = logicGO.AddComponent<TimedMechanics>();
			timed.BoardTileCreator = visualizer;
			timed.TilesToUse = new List<ETileType>(TilesToUse);
			timed.StartFlipFlops = 3;
			timed.MaxFlipFlops = 5;
			timed.TilesToDestroyToEarnNewFlipFlop = 10;
		} else if (mode == "linkdist") {
			LinkDistScoringMechanics linkDist = logicGO.AddComponent<LinkDistScoringMechanics>();
			linkDist.BoardTileCreator = visualizer;
			linkDist.TilesToUse = new List<ETileType>(TilesToUse);
			linkDist.AudioPlayer = audioPlayer;
			linkDist.FloatingTextFactory = FloatingText;
			// The HUD labels start empty.
			GameObject hud = Make("Hud", UiRoot);
			linkDist.UiBridge = hud.AddComponent<LinkDistScoringUiBridge>();
			linkDist.UiBridge.LabelScoreValue = MakeLabel("ScoreValue", hud, string.Empty);
			linkDist.UiBridge.LabelTimeValue = MakeLabel("TimeValue", hud, string.Empty);
			linkDist.UiBridge.LabelLinkDistanceValue = MakeLabel("LinkDistanceValue", hud, string.Empty);
		} else if (mode == "math") {
			BuildMath(logic, visualizer, audioPlayer);
		} else {
			// Any mode reaching this branch is sequence, since the mode was checked at the top.
			BuildSequence(logic, visualizer, audioPlayer, difficulty);
		}

		// Activation wakes the whole hierarchy at once; mechanics subscribe in Awake, before the
		// visualizer builds the tiles in Start.
		Root.SetActive(true);
		return logic;
	}

	private static void BuildMath(GameLogic logic, GameBoardCubeVisualizer visualizer, AudioClipPlayer audioPlayer) {
		// The board takes no input at start, while the help panel is up.
		logic.BoardAcceptsInputAtStart = false;
		MathMatchingMechanics math = logic.gameObject.AddComponent<MathMatchingMechanics>();
		math.BoardTileCreator = visualizer;
		math.TilesToUse = new List<ETileType>(TilesToUse);
		math.AudioPlayer = audioPlayer;
		math.FloatingTextFactory = FloatingText;

		GameObject displayers = Make("TileDisplayers", Root);
		// GamePlayer.Show reads this displayer's tile value labels to keep them out of its label
		// list.
		math.TileValueDisplayer = displayers.AddComponent<MathMatchingUiTileDisplayer>();
		math.TileValueDisplayer.MainCamera = MainCamera;
		math.TileValueDisplayer.UICamera = UICamera;
		// Each MakeTargetRow call makes its own TargetRow, at the same position.
		math.TileValueDisplayer.TileSequenceRowGO = MakeTargetRow();
		math.TileValueDisplayer.TileCountLabelFactory = FloatingText;
		math.TileValueDisplayer.GR = Make("TargetLines", displayers).AddComponent<TestLinkDrawer>();
		math.SequenceTileDisplayer = MakeSequenceDisplayer(displayers);

		GameObject hud = Make("Hud", UiRoot);
		math.UiBridge = hud.AddComponent<MathMatchingUiBridge>();
		math.UiBridge.LabelScoreValue = MakeLabel("ScoreValue", hud, string.Empty);
		math.UiBridge.LabelTimeValue = MakeLabel("TimeValue", hud, string.Empty);
		math.UiBridge.LabelSeqCompleteValue = MakeLabel("SeqCompleteValue", hud, string.Empty);
		math.UiBridge.LabelCurrentPlayerLevel = MakeLabel("PlayerLevel", hud, string.Empty);
		math.UiBridge.LabelLevelSequenceCompletion = MakeLabel("LevelSequenceCompletion", hud, string.Empty);
		math.UiBridge.SliderLevelProgress = Make("LevelProgress", hud).AddComponent<UISlider>();
		MathMatchingHudPanel hudPanel = hud.AddComponent<MathMatchingHudPanel>();
		// The UIPanel comes from MakePanel.
		hudPanel.HelpPanel = MakeHelpPanel(logic.gameObject, "Help: drag tiles whose values make the target sum. Close the help to play.").GetComponent<UIPanel>();
	}

	private static void BuildSequence(GameLogic logic, GameBoardCubeVisualizer visualizer, AudioClipPlayer audioPlayer, string difficulty) {
		if (difficulty != null) {
			// Parsed ignoring case, so "Easy" works too; an unknown name throws ArgumentException.
			// Without a difficulty the transfer object keeps what it holds.
			SequenceMatchingDifficulty.FindOrGetLevelTransferObject().Difficulty =
				(SequenceMatchingDifficulty.EGameDifficulty)Enum.Parse(typeof(SequenceMatchingDifficulty.EGameDifficulty), difficulty, true);
		}
		logic.BoardAcceptsInputAtStart = false;
		SequenceMatchingMechanics sequence = logic.gameObject.AddComponent<SequenceMatchingMechanics>();
		sequence.BoardTileCreator = visualizer;
		sequence.TilesToUse = new List<ETileType>(TilesToUse);
		sequence.AudioPlayer = audioPlayer;
		sequence.FloatingTextFactory = FloatingText;
		sequence.SequenceTileDisplayer = MakeSequenceDisplayer(Make("TileDisplayers", Root));

		GameObject hud = Make("Hud", UiRoot);
		sequence.UiBridge = hud.AddComponent<SequenceMatchingUiBridge>();
		sequence.UiBridge.LabelScoreValue = MakeLabel("ScoreValue", hud, string.Empty);
		sequence.UiBridge.LabelTimeValue = MakeLabel("TimeValue", hud, string.Empty);
		sequence.UiBridge.LabelSeqCompleteValue = MakeLabel("SeqCompleteValue", hud, string.Empty);
		sequence.UiBridge.LabelCurrentPlayerLevel = MakeLabel("PlayerLevel", hud, string.Empty);
		sequence.UiBridge.LabelLevelSequenceCompletion = MakeLabel("LevelSequenceCompletion", hud, string.Empty);
		sequence.UiBridge.SliderLevelProgress = Make("LevelProgress", hud).AddComponent<UISlider>();

		GameObject help = MakeHelpPanel(logic.gameObject, "Help: link the target row's tiles, in order for a perfect match. Close the help to play.");
		MenusPanelManager menus = Make("Menus", UiRoot).AddComponent<MenusPanelManager>();
		menus.PanelHelp = help;
		menus.PanelMain = MakePanel("PanelMain", "Main menu");
		menus.PanelStats = MakePanel("PanelStats", "Stats");
		// Only the help panel is visible at start.
		menus.PanelMain.SetActive(false);
		menus.PanelStats.SetActive(false);

		SequenceMatchingHudPanel hudPanel = hud.AddComponent<SequenceMatchingHudPanel>();
		hudPanel.HelpPanelComp = help.GetComponent<HelpPanel>();
		hudPanel.MenuPanelManager = menus;
	}

	/// <summary>
	/// Used by both math and sequence mode.
	/// </summary>
	private static SequenceMatchingUiTileDisplayer MakeSequenceDisplayer(GameObject parent) {
		SequenceMatchingUiTileDisplayer displayer = parent.AddComponent<SequenceMatchingUiTileDisplayer>();
		displayer.MainCamera = MainCamera;
		displayer.UICamera = UICamera;
		displayer.TileSequenceRowGO = MakeTargetRow();
		displayer.TileCountLabelFactory = FloatingText;
		displayer.GR = Make("SequenceLines", parent).AddComponent<TestLinkDrawer>();
		return displayer;
	}

	// the target is shown in a row above the board
	private static GameObject MakeTargetRow() {
		GameObject row = Make("TargetRow", Root);
		// At y 4.3, above the board.
		row.transform.position = new Vector3(0f, 4.3f, 0f);
		return row;
	}

	// shown at start; its close button sends OnCloseButtonClick to it
	private static GameObject MakeHelpPanel(GameObject mechanicObject, string helpText) {
		GameObject help = MakePanel("HelpPanel", helpText);
		HelpPanel helpPanel = help.AddComponent<HelpPanel>();
		helpPanel.GameMechanicObject = mechanicObject;
		helpPanel.ParentForHierarchy = help;
		return help;
	}

	/// <summary>
	/// Each panel has a UIPanel, an Animation and a text label named after it.
	/// </summary>
	private static GameObject MakePanel(string name, string text) {
		GameObject panel = Make(name, UiRoot);
		panel.AddComponent<UIPanel>();
		panel.AddComponent<Animation>();
		MakeLabel(name + "Text", panel, text);
		return panel;
	}

	private static UILabel MakeLabel(string name, GameObject parent, string text) {
		UILabel label = Make(name, parent).AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	/// <summary>
	/// The camera sits under Root, so it too stays inactive until Root is activated.
	/// </summary>
	private static Camera MakeCamera(string name, Vector3 position, float orthographicSize) {
		GameObject cameraGO = Make(name, Root);
		cameraGO.transform.position = position;
		Camera camera = cameraGO.AddComponent<Camera>();
		camera.orthographicSize = orthographicSize;
		return camera;
	}

	// parented before any component is added, so nothing wakes before the root is activated
	private static GameObject Make(string name, GameObject parent) {
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}
}
