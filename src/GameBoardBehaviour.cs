/// <summary>
/// The board's holder: its size, and the parent of its tiles.
/// </summary>
public class GameBoardBehaviour : CoreMonoBehaviour {
	// 6x6 is the Hard size, kept when no difficulty is passed in
	public int InitBoardSizeX = 6;
	public int InitBoardSizeY = 6;
}
