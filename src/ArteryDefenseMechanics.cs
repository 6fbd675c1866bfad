using UnityEngine;
using System.Collections.Generic;

public class ArteryDefenseMechanics : CoreMonoBehaviour {
	
	// hard link to TheGameLogic since we assume its the same object in this current version.. this can change of course if we are
	// to build maths on various distinct game logic objects at runtime
	private GameLogic TheGameLogic;
	
	// REF to the board tile creator used to setup the board for the beginning of the game
	public GameBoardCubeVisualizer BoardTileCreator;

	/// the list of tiles to use for random distribution of tiles (the pool of random tiles to select from */
	public List<ETileType> TilesToUse;

	public float ArteryEnemiesAddInterval = 10.0f;

	public int ArteryEnemiesLoseNumber = 5;

	public int TileDetonateSizeToRemoveEnemy = 5;

	public float StartGameTime = 180.0f;

	protected int ArteryBlockLifeDefault = 5;
	public int ArteryBlockLifeAtStart = 5;
	
	public int FlipFlopsMax = 5;
	public int FlipFlopsStarting = 5;

	protected int LastPurpleTileRemoveDetonationId;

	protected ETileType ArteryBombTile = ETileType.Tile4;

	/// tracks how long left before the level completes... */
	public float RemainingGameTimeSeconds { get; set; }

	public int ArteryEnemiesCount { get; set; }

	public int ArteryBlockLife { get; set; }

	public float TimeToNextArteryEnemyAdd { get; set; }

	public int FlipFlopsRemaining { get; set; }

	public int CurrentPurpleTileCount { get; set; }


	// --------------------------------------------------------
	// Main MonoBehaviour methods
	// --------------------------------------------------------
	protected override void Awake() {
		
		base.Awake();
		
		TheGameLogic = GetComponent<GameLogic>() as GameLogic;
		
		// subscribe to the high usage notifications to do our own work for the chains and checo updates...
		TheGameLogic.NotifyTileDetonation += OnTileDetonation;

		TheGameLogic.MechanicCanFlipFlopTiles += MechanicCanFlipFlopTilesImpl;
		TheGameLogic.NotifyTileFlipFlopStarted += OnTileFlipFlopComplete;

		// configure the board
		BoardTileCreator.CustomConfigureTilesForStart += OnConfigureTilesForStart;

		SetInitialGameValuesForAwake();
		
	}
	
	protected override void Start() {
		
		base.Start();
		
	}
	
	private void Update () {

		float deltaSec = Time.deltaTime;

		// time until the next enemy is added
		TimeToNextArteryEnemyAdd -= deltaSec;

		if(TimeToNextArteryEnemyAdd <=0) {
			// Adding the interval instead of resetting to it carries any overshoot into the next
			// wait, so enemies keep an average spacing of exactly ArteryEnemiesAddInterval even on
			// uneven frame times.
			TimeToNextArteryEnemyAdd += ArteryEnemiesAddInterval;
			// add a new enemy
			ArteryEnemiesCount++;
		}

		// remaining time in the level
		RemainingGameTimeSeconds -= deltaSec;

		// Clamped so the display never shows negative time.
		if(RemainingGameTimeSeconds <= 0.0f) {
			RemainingGameTimeSeconds = 0.0f;
		}
	}
	
	/// <summary>
	/// Raises the GUI event.  use vertical layout
	/// </summary>
	private void OnGUI () {

		// 1/2 wide - will overflow for wider text, move to a vertical format if we care about non mouse device..
		const float HalfWidthPercent = 0.5f;

		GUILayout.BeginHorizontal();
		{
			GUILayout.Label("Enemy Count:" + ArteryEnemiesCount + " / " + ArteryEnemiesLoseNumber, GUILayout.Width(Screen.width * HalfWidthPercent));
			GUILayout.Label("Next Enemy Add Time:" + TimeToNextArteryEnemyAdd.ToString("0.00"), GUILayout.Width(Screen.width * HalfWidthPercent));
		}
		GUILayout.EndHorizontal();

		GUILayout.BeginHorizontal();
		{
			GUILayout.Label("Blockage Life:" + ArteryBlockLife, GUILayout.Width(Screen.width * HalfWidthPercent));	
		}
		GUILayout.EndHorizontal();
		
		GUIStyle flipsLabelStyle = new GUIStyle(GUI.skin.label);
		
		// Red marks that no more swaps are allowed until a detonation restores one.
		if(FlipFlopsRemaining == 0) {
			flipsLabelStyle.normal.textColor = Color.red;
		}
		
		GUILayout.BeginHorizontal();
		{
			GUILayout.Label("Tile Flips: " + FlipFlopsRemaining + " / " + FlipFlopsMax, flipsLabelStyle);
			GUILayout.Label("Time Remaining:" + RemainingGameTimeSeconds.ToString("0.0"));
		}
		GUILayout.EndHorizontal();
		
		if(TheGameLogic.PressIsNowDrag) {
			GUILayout.Label("Detonation Length: " + TheGameLogic.SelectedTilesInDrag.Count);
		}

		GUILayout.BeginArea(UIHelpers.RectByScreenPct(0.0f, 0.85f, 1.0f, 0.15f));

		GUILayout.Label("Create a chain of at least " + TileDetonateSizeToRemoveEnemy + " tiles to remove 1 enemy");
		GUILayout.Label("Include Purple blocks in chains of 10 or more tiles to remove a life from the blockage");
		GUILayout.Label("1 tile flip is restored for every tile detonation, The purple tile cannot be moved");

		GUILayout.EndArea();
	}
	
	// --------------------------------------------------------
	// Custom Implementation methods below
	// --------------------------------------------------------
	
	/// <summary>
	/// Sets up the initial values such as current score and multiplier.  Called in awake for resets and initial gameplay start
	/// </summary>
	private void SetInitialGameValuesForAwake() {

		// A zero or negative start life would leave the blockage already destroyed, so it falls
		// back to the default of 5.
		if(ArteryBlockLifeAtStart <= 0) {
			Debug.LogWarning("ArteryBlockLifeAtStart is invalid value:" + ArteryBlockLifeAtStart + " defaulting to: " + ArteryBlockLifeDefault);
		}
		ArteryBlockLife = (ArteryBlockLifeAtStart > 0) ?  ArteryBlockLifeAtStart : ArteryBlockLifeDefault;

		FlipFlopsRemaining = this.FlipFlopsStarting;

		TimeToNextArteryEnemyAdd = ArteryEnemiesAddInterval;

		RemainingGameTimeSeconds = StartGameTime;
	}

	private ETileType GetRandomTileFromTilesToUse() {
		// Random.Range with int bounds excludes the upper bound, so every index is valid; an empty
		// TilesToUse list makes this throw.
		return TilesToUse[Random.Range(0, TilesToUse.Count)];
	}

	protected void ResetTileTypeToUseAfterDetonation(TileBehaviour me, int detonationId) {

		// A purple tile only respawns when none is on the board, at least three detonations have
		// passed since the last one was removed, and then with a 10% chance per restored tile.
		// Example: removed at detonation 4, eligible again from detonation 7.
		if(CurrentPurpleTileCount == 0 && (detonationId > LastPurpleTileRemoveDetonationId + 2) && Random.value <= 0.10f) {
			Debug.Log("new purple, last:" + LastPurpleTileRemoveDetonationId + " det:" + detonationId);
			// Counted here so later tiles restored in the same detonation see a non-zero count and
			// cannot add a second purple tile.
			CurrentPurpleTileCount++;
			me.SetTileType(ArteryBombTile);
		}
		else {
			me.SetTileType(GetRandomTileFromTilesToUse());
		}
	}


	protected bool CanTileLinkToTile(TileBehaviour tile1, TileBehaviour tile2) {
		if(tile1 == null || tile2 == null) {
			return false;
		}

		if(tile1.TileType == tile2.TileType) {
			return true;
		}
		else {
			// if either tile is the bomb by themselves that works as a wild card...
			if(tile1.TileType == ArteryBombTile || tile2.TileType == ArteryBombTile) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Raised when new tiles are created
	/// </summary>
	/// <param name="newTiles">New tiles.</param>
	private void OnConfigureTilesForStart(List<TileBehaviour> newTiles) {

		// track where the bomb tile will be then apply tile types after
		int skipThisIndexForBombTile = Random.Range(0, newTiles.Count);

		for(int i = 0; i < newTiles.Count; i++) {

			TileBehaviour eachTile = newTiles[i];

			// set the callback for re-setting tiles on detonation
			eachTile.CustomRestoreTileAfterExplosion = ResetTileTypeToUseAfterDetonation;

			// set the custom tile linkage delegate
			eachTile.CanLinkToTileDel = CanTileLinkToTile;

			// if not the bomb tile, set type as random, otherwise set the bomb type tile
			if(i != skipThisIndexForBombTile) {
				eachTile.SetTileType(GetRandomTileFromTilesToUse());
			}
			else {
				eachTile.SetTileType(ArteryBombTile);
				// Keeps CurrentPurpleTileCount in step with the board so
				// ResetTileTypeToUseAfterDetonation does not spawn a second bomb.
				CurrentPurpleTileCount++;
			}
		}
	}

	public bool MechanicCanFlipFlopTilesImpl(TileBehaviour tile1, TileBehaviour tile2, GameLogic logic) {

		// The bomb tile can never be swapped, whatever flips remain.
		if(tile1.TileType == ArteryBombTile || tile2.TileType == ArteryBombTile) {
			return false;
		}

		if(FlipFlopsRemaining <= 0) {
			return false;
		}

		return true;
	}

	private void OnTileFlipFlopComplete(TileBehaviour selectedTile, TileBehaviour flipTile) {
		// remove a flip
		FlipFlopsRemaining--;
	}

	/// <summary>
	/// Raised when a tile detonation occurs.  we will generate our own score information here
	/// </summary>
	private void OnTileDetonation(List<TileBehaviour> detonatingTiles, int detonationId) {
	
		// reduced enemies if needed
		if(detonatingTiles.Count >= TileDetonateSizeToRemoveEnemy && ArteryEnemiesCount > 0) {
			// At most one enemy is removed per detonation regardless of chain length, and the
			// count never drops below zero.
			ArteryEnemiesCount--;
		}
	
		// add back a flip
		FlipFlopsRemaining = Mathf.Min(FlipFlopsRemaining + 1, FlipFlopsMax);

		// reduce blockage window if needed - option for chains longer than 10 while a bomb is in the chain
		foreach(TileBehaviour tb in detonatingTiles) {
			if(tb.TileType == ArteryBombTile) {

				// Runs once per bomb tile in the chain, so the count and the blockage life each
				// drop once per bomb present.
				CurrentPurpleTileCount--;

				LastPurpleTileRemoveDetonationId = detonationId;

				// Only chains of 10 or more tiles that contain a bomb damage the blockage; shorter
				// chains still remove the bomb without cost to it.
				if(detonatingTiles.Count >= 10) {
					RemoveBlockageLife();
				}
			}
		}
	}

	private void RemoveBlockageLife() {
		ArteryBlockLife--;
		if(ArteryBlockLife <= 0) {
			ArteryBlockLife = 0;
		}
	}
}
