using System;
using System.IO;
using UnityEngine;
using Xunit;

// The stand-in engine holds one world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test begins from an empty world, with its own PlayerPrefs file and the console captured.
/// </summary>
public abstract class WorldTest : IDisposable {
	protected readonly StringWriter Console = new StringWriter();
	private readonly TextWriter OriginalConsole = System.Console.Out;
	private readonly string PrefsFile = Path.GetTempFileName();

	protected WorldTest() {
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", PrefsFile);
		System.Console.SetOut(Console);
		Engine.Reset();
	}

	public void Dispose() {
		System.Console.SetOut(OriginalConsole);
		File.Delete(PrefsFile);
	}

	protected GamePlayer Start(string mode, string difficulty = null) {
		return new GamePlayer(mode, difficulty, Console);
	}

	/// <summary>Holds the pointer down over a tile for a few frames, as a drag does between tiles.</summary>
	protected static void Hold(GamePlayer player, int column, int row) {
		Input.SetMouse(Camera.main.WorldToScreenPoint(player.Tile(column, row).transform.position), true);
		player.Step(GamePlayer.FramesPerDragStep);
	}

	/// <summary>Sets the tile types from the top row down, a digit a tile: "1123" is Tile1, Tile1, Tile2, Tile3.</summary>
	protected static void SetBoard(GamePlayer player, params string[] rows) {
		for (int row = 0; row < rows.Length; row++) {
			for (int column = 0; column < rows[row].Length; column++) {
				player.Tile(column, row).SetTileType((ETileType)(rows[row][column] - '1'));
			}
		}
	}
}
