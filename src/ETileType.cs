/// <summary>
/// The kinds of tile a board holds; each mechanic picks its pool from these (TilesToUse). Tile4 is
/// artery defense's purple bomb.
/// </summary>
public enum ETileType {
	Tile1,
	Tile2,
	Tile3,
	Tile4,
	Tile5,
	Tile6
}
