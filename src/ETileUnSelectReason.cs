/// <summary>
/// Why GameLogic takes the selection off a tile.
/// </summary>
public enum ETileUnSelectReason {
	DragStarted,
	DeTargeted,
	PreTileFlip,
	BoardRegenerated
}
