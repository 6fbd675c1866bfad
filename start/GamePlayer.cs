/*
 * Drives one mode's scene frame by frame from text commands. The constructor clears the engine,
 * builds the scene through SceneBuilder and runs a first frame. Run then hands each input line to
 * Execute, which turns it into mouse, key or message input followed by frames of Step. All time
 * passes through Step at FrameTime, so waits and drags are counted in frames. Show reads the live
 * objects back as text, finding tiles by their current board position rather than by kept
 * references.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Plays the Unity player's part for one mode: runs frames at a fixed step, turns typed commands
/// into the player's input and prints what the screen would show.
/// </summary>
public class GamePlayer {
	/// <summary>
	/// One frame is 0.02 seconds, so one second of play is 50 frames.
	/// </summary>
	public const float FrameTime = 0.02f;
	/// <summary>
	/// Frames spent over each tile after the first, so GameLogic sees the pointer rest on every
	/// tile of a drag.
	/// </summary>
	public const int FramesPerDragStep = 3;
	/// <summary>
	/// Added to every usage and error message as a reminder of the syntax.
	/// </summary>
	public const string Commands = "tap C R | drag C R C R ... | key NAME | click OBJECT [MESSAGE] | wait SECONDS | pause | resume | show";

	private readonly TextWriter Output;

	public GameLogic Logic { get; private set; }

	/// <summary>Starts from an empty world, builds the mode's scene and runs its first frame.</summary>
	public GamePlayer(string mode, string difficulty, TextWriter output) {
		Output = output;
		Engine.Reset();
		Logic = SceneBuilder.Build(mode, difficulty);
		Step(1);
	}

	/// <summary>
	/// Step and Run both stop as soon as this is set.
	/// </summary>
	public bool HasQuit { get { return Engine.HasQuit; } }

	public void Step(int frames) {
		// Stops early once a frame has quit the engine, so Step(50) may run fewer than 50 frames.
		for (int i = 0; i < frames && !Engine.HasQuit; i++) {
			Engine.Frame(FrameTime);
		}
	}

	/// <summary>Runs every command of the input, then quits.</summary>
	public void Run(TextReader input) {
		string line;
		// Ends at the end of input or once a command has quit the engine; lines after that are not
		// read.
		while (!Engine.HasQuit && (line = input.ReadLine()) != null) {
			Execute(line);
		}
		Quit();
	}

	public void Quit() {
		if (!Engine.HasQuit) {
			// Run calls Quit in both cases, so the check keeps a second quit from being requested.
			Application.Quit();
			Step(1);
		}
	}

	public void Execute(string line) {
		// Runs of spaces and tabs count as one separator, so "tap  1   2" gives the three words
		// tap, 1 and 2.
		string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		// Blank lines and lines starting with # do nothing.
		if (words.Length == 0 || words[0].StartsWith("#")) {
			return;
		}
		try {
			switch (words[0]) {
			case "tap":
				// Needs at least one column and row pair; extra pairs make tap act the same as
				// drag.
				Press(ParseTiles(words, 2));
				break;
			case "drag":
				// Needs at least two tiles, so at least four numbers.
				Press(ParseTiles(words, 4));
				break;
			case "key":
				// A missing name throws IndexOutOfRangeException, which the catch below reports.
				Input.PressKey(words[1]);
				Step(1);
				break;
			case "click":
				Click(words[1], words.Length > 2 ? words[2] : "OnClick");
				break;
			case "wait":
				// Seconds are turned into frames and rounded up; the 1e-3 absorbs float error so
				// that "wait 1" gives 50 frames, not 51, while "wait 0.05" (2.5 frames) gives 3.
				Step((int)Math.Ceiling(float.Parse(words[1], CultureInfo.InvariantCulture) / FrameTime - 1e-3));
				break;
			case "pause":
				// Pause and resume reach every object at once and run no frame.
				Engine.SendToAll("OnApplicationPause", true);
				break;
			case "resume":
				Engine.SendToAll("OnApplicationPause", false);
				break;
			case "show":
				// Show ends its own lines, so Write adds no extra line.
				Output.Write(Show());
				break;
			default:
				Output.WriteLine("unknown command: " + words[0] + " (" + Commands + ")");
				break;
			}
		} catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException) {
			Output.WriteLine("can't do '" + line.Trim() + "': " + e.Message + " (" + Commands + ")");
		}
	}

	private List<TileBehaviour> ParseTiles(string[] words, int minNumbers) {
		// The numbers after the command must form pairs and reach minNumbers: "drag 1 2 3" fails
		// its pairing and "drag 1 2" has too few.
		if (words.Length - 1 < minNumbers || (words.Length - 1) % 2 != 0) {
			throw new FormatException("needs column and row pairs");
		}
		List<TileBehaviour> tiles = new List<TileBehaviour>();
		for (int i = 1; i < words.Length; i += 2) {
			int column = int.Parse(words[i], CultureInfo.InvariantCulture);
			int row = int.Parse(words[i + 1], CultureInfo.InvariantCulture);
			// Looked up by current position, so after a swap the tile now standing there is the
			// one used.
			TileBehaviour tile = Tile(column, row);
			if (tile == null) {
				// Covers positions off the board and holes left with no tile.
				throw new ArgumentException("no tile at " + column + " " + row);
			}
			tiles.Add(tile);
		}
		return tiles;
	}

	/// <summary>
	/// Presses on the first tile, moves over each next one and releases on the last, a few frames
	/// each; one tile is a tap.
	/// </summary>
	private void Press(List<TileBehaviour> tiles) {
		// The press gets a frame of its own before any move.
		Input.SetMouse(ScreenPoint(tiles[0]), true);
		Step(1);
		for (int i = 1; i < tiles.Count; i++) {
			Input.SetMouse(ScreenPoint(tiles[i]), true);
			Step(FramesPerDragStep);
		}
		// With a single tile the press and the release happen at the same point, which is a tap.
		Input.SetMouse(ScreenPoint(tiles[tiles.Count - 1]), false);
		Step(1);
	}

	private static Vector3 ScreenPoint(TileBehaviour tile) {
		// Camera.main is the camera SceneBuilder tagged MainCamera.
		return Camera.main.WorldToScreenPoint(tile.transform.position);
	}

	// as NGUI delivers a click: the message is sent to the clicked object
	private void Click(string objectName, string message) {
		// The first object found with the name gets the message; Unity's FindObjectsOfType returns
		// only active objects.
		foreach (Transform candidate in (Transform[])UnityEngine.Object.FindObjectsOfType(typeof(Transform))) {
			if (candidate.name == objectName) {
				// DontRequireReceiver keeps an object without a handler from raising an error; one
				// frame follows so the handler's effects show.
				candidate.gameObject.SendMessage(message, null, SendMessageOptions.DontRequireReceiver);
				Step(1);
				return;
			}
		}
		throw new ArgumentException("no active object named " + objectName);
	}

	/// <summary>The tile that stands at that board position now.</summary>
	public TileBehaviour Tile(int column, int row) {
		// Every call scans all tiles; Show makes one scan per cell. Null when no tile has that
		// position.
		foreach (TileBehaviour tile in (TileBehaviour[])UnityEngine.Object.FindObjectsOfType(typeof(TileBehaviour))) {
			if (tile.BoardPosX == column && tile.BoardPosY == row) {
				return tile;
			}
		}
		return null;
	}

	/// <summary>
	/// The board row by row (type, then the value a tile carries; ".." for a hole), the target row,
	/// the OnGUI text and the active labels and sliders.
	/// </summary>
	public string Show() {
		StringBuilder screen = new StringBuilder();
		GameBoardBehaviour board = Logic.BoardHolderforNow;
		// Labels showing tile values are gathered first so the label list below leaves them out,
		// since Cell already prints those values.
		HashSet<UILabel> tileValueLabels = new HashSet<UILabel>();
		foreach (MathMatchingUiTileDisplayer displayer in (MathMatchingUiTileDisplayer[])UnityEngine.Object.FindObjectsOfType(typeof(MathMatchingUiTileDisplayer))) {
			foreach (MathMatchingUiTileDisplayer.TileAndLabelHolder holder in displayer.BoardTileAndValueLabelBinder) {
				tileValueLabels.Add(holder.LabelTileValue);
			}
		}

		// Four spaces, then each column number padded to 8, to line up over the cells below.
		screen.Append("    ");
		for (int column = 0; column < board.InitBoardSizeX; column++) {
			screen.Append(column.ToString().PadRight(8));
		}
		screen.AppendLine();
		for (int row = 0; row < board.InitBoardSizeY; row++) {
			screen.Append(row.ToString().PadRight(4));
			for (int column = 0; column < board.InitBoardSizeX; column++) {
				screen.Append(Cell(Tile(column, row)).PadRight(8));
			}
			screen.AppendLine();
		}

		List<Transform> targetRow = new List<Transform>();
		foreach (MeshRenderer model in (MeshRenderer[])UnityEngine.Object.FindObjectsOfType(typeof(MeshRenderer))) {
			Transform parent = model.transform.parent;
			// Tile models on the board are children of their TileBehaviour, so a "Tile" model
			// without one belongs to the target row; prefabs under the inactive holder are not
			// found.
			if (model.name.StartsWith("Tile") && (parent == null || parent.GetComponent<TileBehaviour>() == null)) {
				targetRow.Add(model.transform);
			}
		}
		if (targetRow.Count > 0) {
			// Ordered left to right by world x.
			targetRow.Sort((a, b) => a.position.x.CompareTo(b.position.x));
			screen.Append("Target row:");
			foreach (Transform model in targetRow) {
				// Clones print as the type name, so Tile3(Clone) shows as Tile3.
				screen.Append(" " + model.name.Replace("(Clone)", string.Empty));
			}
			screen.AppendLine();
		}

		screen.Append(Engine.GuiText);
		foreach (UILabel label in (UILabel[])UnityEngine.Object.FindObjectsOfType(typeof(UILabel))) {
			// Empty or fully transparent labels are skipped; line breaks become spaces and a
			// colour other than white is printed after the text.
			if (!tileValueLabels.Contains(label) && label.text.Length > 0 && label.color.a > 0f) {
				screen.AppendLine(label.name.Replace("(Clone)", string.Empty) + ": " + label.text.Replace(Environment.NewLine, " ") + (label.color == Color.white ? string.Empty : " [" + label.color + "]"));
			}
		}
		foreach (UISlider slider in (UISlider[])UnityEngine.Object.FindObjectsOfType(typeof(UISlider))) {
			// Two decimals, so 0.5 prints as 0.50.
			screen.AppendLine(slider.name + ": " + slider.sliderValue.ToString("0.00", CultureInfo.InvariantCulture));
		}
		return screen.ToString();
	}

	private static string Cell(TileBehaviour tile) {
		// An exploded tile has no model until it is restored, so it prints as a hole.
		if (tile == null || tile.TileVisibleProxy == null) {
			return "..";
		}
		string cell = tile.TileType.ToString();
		// Math tiles add their value, as in Tile2=7.
		if (tile.TileExtraDataObj is MathMatchingMechanics.MathMatchingTileExtraData) {
			cell += "=" + ((MathMatchingMechanics.MathMatchingTileExtraData)tile.TileExtraDataObj).TileValue;
		}
		return cell;
	}
}
