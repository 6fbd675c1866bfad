using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LinkDistScoringMechanics : CoreMonoBehaviour {
	
	// hard link to TheGameLogic since we assume its the same object in this current version.. this can change of course if we are
	// to build maths on various distinct game logic objects at runtime
	private GameLogic TheGameLogic;
	
	// REF to the board tile creator used to setup the board for the beginning of the game
	public GameBoardCubeVisualizer BoardTileCreator;
	/// the ui bridge to link to our score/timer ui elements
	public LinkDistScoringUiBridge UiBridge;
	public AudioClipPlayer AudioPlayer;
	public FloatingTextFactoryNGUI FloatingTextFactory;

	/// the list of tiles to use for random distribution of tiles (the pool of random tiles to select from */
	public List<ETileType> TilesToUse;

	public float StartGameTime = 120.0f;

    public int PointsPerOrthogonalUnit = 10;
    public int PointsPerDiagonalUnit = 20;
    public int PointsPerTileFlip = 5;
    public float DistPerOrthogonalUnit = 10.0f;
    public float DistPerDiagonalUnit = 14.14f;

	protected LinkDistScoringStats GameStats = new LinkDistScoringStats();

	[System.Serializable]
	public class TileStats {
		public ETileType TileType;
		public int TilesBrokenByLinks;
	}

	[System.Serializable]
	public class TileFlipFlopStats {
		public ETileType FirstTileType;
		public ETileType SecondTileType;
		public int FlipFlopCount;
	}

	[System.Serializable]
	public class LinkDistScoringStats {

		public int FlipFlopsExecuted;
		public int CurrentScore;
		public float DistanceFromLinks;
		public int NumOrthoLinks;
		public int NumDiagonalLinks;
		public int NumTileDetonations;
		public List<TileFlipFlopStats> FlipFlopStats = new List<TileFlipFlopStats>();
		public List<TileStats> TileStats = new List<TileStats>();
	}

	/// <summary>
	/// Track the info for a given chain of tiles to get the total score
	/// </summary>
	public struct TileChainScoreInfo {
		public int ScoreFromLinks;
		public float DistanceFromLinks;
		public int NumOrthoLinks;
		public int NumDiagLinks;
		public int MaxConsecutiveOrthoLinks;
		public int MaxConsecutiveDiagLinks;
	}

	/// tracks how long left before the level completes... */
	public float RemainingGameTimeSeconds { get; set; }

    /// tracks how many total 'link distance' was exploded in this level
	public int TotalLinkDistExploded { get; set; }

	// --------------------------------------------------------
	// Main MonoBehaviour methods
	// --------------------------------------------------------
	protected override void Awake() {
		
		base.Awake();
		
		TheGameLogic = GetComponent<GameLogic>() as GameLogic;

		// subscribe to the high usage notifications to do our own work for the chains and checo updates...
		TheGameLogic.NotifyTileDetonation += OnTileDetonationStart;
		TheGameLogic.NotifyTileDetonationComplete += OnTileDetonationComplete;

		TheGameLogic.NotifyNotEnoughTileDetonation += OnNotEnoughForTileDetonation;
		TheGameLogic.NotifyPreDetonationForTileBehaviour += OnPreDetonationForTile;

		//register for flip flop events to play some sounds on it
		TheGameLogic.NotifyTileFlipFlopStarted += OnTileFlipFlopStarted;

		//register for tile drag events to play some sounds on it
        TheGameLogic.NotifyAddedTileToDragList += OnTileAddedToDragList;
		TheGameLogic.NotifyTilePressed += OnTilePressed;

		//register file config stuff
		BoardTileCreator.CustomConfigureTilesForStart += OnConfigureTilesForStart;

		SetInitialGameValuesForAwake();
		
	}

    void OnApplicationPause(bool paused)
	{
    }
	
	private void Update () {
		
		// remaining time in the level
		RemainingGameTimeSeconds -= Time.deltaTime;
		
		if(RemainingGameTimeSeconds <= 0.0f) {
			RemainingGameTimeSeconds = 0.0f;
		}

		// refresh ui if needed
		if(this.UiBridge != null) {
			// Pushed every frame so the labels follow the timer without separate change events.
			UiBridge.UpdateTimeValue(RemainingGameTimeSeconds);
			UiBridge.UpdateScoreValue(GameStats.CurrentScore);
			UiBridge.UpdateLinkDistanceValue(GameStats.DistanceFromLinks);
		}
	}
	
	
	// --------------------------------------------------------
	// Custom Implementation methods below
	// --------------------------------------------------------
	protected void GetTileTypeToUseAfterExplode(TileBehaviour me, int detonationId) {
		me.SetTileType(GetRandomTileFromTilesToUse());
	}

	/// <summary>
	/// Raised when new tiles are created
	/// </summary>
	/// <param name="newTiles">New tiles.</param>
	private void OnConfigureTilesForStart(List<TileBehaviour> newTiles) {

		foreach(TileBehaviour eachTile in newTiles) {

			// set the callback for re-setting tiles on detonation
			eachTile.CustomRestoreTileAfterExplosion = GetTileTypeToUseAfterExplode;

			// default random tile type
			eachTile.SetTileType(GetRandomTileFromTilesToUse());
		}
	}
	
	
	private void OnTileFlipFlopStarted(TileBehaviour selectedTile, TileBehaviour flipTile) {

		//update score for the flipflop
		TileFlipFlopStats tfs = GameStats.FlipFlopStats.Find(item => (item.FirstTileType == selectedTile.TileType &&
		                                                              item.SecondTileType == flipTile.TileType) ||
		                                                      		(item.FirstTileType == flipTile.TileType &&
		                                                       		 item.SecondTileType == selectedTile.TileType));    

		// add if NULL
		if(tfs == null) {
			tfs = new TileFlipFlopStats();
			tfs.FirstTileType = selectedTile.TileType;
			tfs.SecondTileType = flipTile.TileType;

			GameStats.FlipFlopStats.Add(tfs);
		}

		// update the count in the stats object for this instance.
		tfs.FlipFlopCount++;

		//update the gamestats
		GameStats.FlipFlopsExecuted++;
        GameStats.CurrentScore += PointsPerTileFlip;

		//play the sound
		if(AudioPlayer != null) {
			AudioPlayer.PlaySoundByAlias("TileFlipFlopStarted");
		}

	}

	private void OnTilePressed(TileBehaviour tile)
	{
		if (AudioPlayer != null)
		{
			AudioPlayer.PlaySoundByAlias("TileAddedToDrag");
		}			
	}

	private void OnTileAddedToDragList(TileBehaviour tile, int newDragCount) {
		//first tile will already have played a sound, so dont play the sound if first tile
		if (AudioPlayer != null && newDragCount != 1) {
			AudioPlayer.PlaySoundByAlias("TileAddedToDrag");
		}			
	}

	private void OnPreDetonationForTile(GameLogic.PreTileDetonationData detData) {
		
		if(AudioPlayer != null) {
			// Plays the sound for every tile in a sequential detonation, otherwise only once for
			// the first in the sequence.
			if(detData.IsSequential || detData.DetonationSequenceId == 0) {
				AudioPlayer.PlaySoundByAlias("TileDetonation");
			}
		}
	}

	private void OnNotEnoughForTileDetonation(int count) {
		
		if(AudioPlayer != null) {
			AudioPlayer.PlaySoundByAlias("TileDetonationFailed");
		}
	}


	/// <summary>
	/// Raised when a tile detonation occurs.  we will generate our own score information here
	/// </summary>
    private void OnTileDetonationStart(List<TileBehaviour> detonatingTiles, int detonationId) {

		// evaluate score given the current detonation of tiles
		TileChainScoreInfo newScoreInfo = GetLinkScoreInfo(detonatingTiles);

		// accumulate stats
        GameStats.CurrentScore += newScoreInfo.ScoreFromLinks;
        GameStats.DistanceFromLinks += newScoreInfo.DistanceFromLinks;
		GameStats.NumOrthoLinks += newScoreInfo.NumOrthoLinks;
		GameStats.NumDiagonalLinks += newScoreInfo.NumDiagLinks;
		GameStats.NumTileDetonations++;
		
		// track the tile count for all detonated tiles too ...
		foreach(TileBehaviour eachTile in detonatingTiles) {

			TileStats stats = GameStats.TileStats.Find(ts => ts.TileType == eachTile.TileType);

			// add if NULL
			if(stats == null) {
				stats = new TileStats();
				stats.TileType = eachTile.TileType;

				GameStats.TileStats.Add(stats);
			}

			stats.TilesBrokenByLinks++;
		}

		// start spawining the color text popups and updating the bridge label accordingly, do this 1 second after the tiles blow up
		// so they dont get destroyed by the debris
		SendMessage("CreateDetonationInfoLabel", newScoreInfo);

    }

	private void OnTileDetonationComplete(int detonationId) {
	}

	private IEnumerator CreateDetonationInfoLabel(TileChainScoreInfo scoreInfo) {

		// The 1.25 second delay lets the tile explosion finish before the popup appears.
		yield return new WaitForSeconds(1.25f);

		UILabel newLabel = FloatingTextFactory.CreateNewFloatingText();

		newLabel.text = "+" + scoreInfo.ScoreFromLinks.ToString();

		float moveAndFadeTime = 2.25f;

		newLabel.transform.localPositionTo(moveAndFadeTime, Vector3.up * 150, true);

		// Scale grows from half size to full and ends at zero, so the popup pops in and then
		// shrinks away.
		Vector3[] pathy = { newLabel.transform.localScale * 0.5f, newLabel.transform.localScale, Vector3.zero };

		var tc = new Tween(newLabel.transform, 0.5f, new TweenConfig().scalePath(new GoSpline(pathy, false), true));
		Go.addTween(tc);
		tc.play();

		TweenAlpha.Begin(newLabel.gameObject, moveAndFadeTime, 0);
		
		// Destroyed one second after the move and fade end, so both tweens finish before the
		// object goes.
		Destroy(newLabel.gameObject, moveAndFadeTime + 1.0f);
	}
	
	/// <summary>
	/// Sets up the initial values such as current score and multiplier.  Called in awake for resets and initial gameplay start
	/// </summary>
	private void SetInitialGameValuesForAwake() {

		RemainingGameTimeSeconds = StartGameTime;

		// A fresh stats object drops any score and counts from an earlier run.
		GameStats = new LinkDistScoringStats();
	}

	private ETileType GetRandomTileFromTilesToUse() {
		return TilesToUse[Random.Range(0, TilesToUse.Count)];
	}

	/// <summary>
	/// Evaluates the reward info for a set of tiles just detonated. returns each piece of score.
	/// </summary>
	/// <returns>The link score info.</returns>
	/// <param name="currentLinks">Detonating tiles.</param>
	private TileChainScoreInfo GetLinkScoreInfo(List<TileBehaviour> currentLinks) {

		TileChainScoreInfo newInfo = new TileChainScoreInfo();

		int consecDiagLinks = 0;
		int consecOrthoLinks = 0;

		// Links are scored between consecutive tiles in drag order, so a chain of N tiles yields
		// N-1 links and a single tile scores nothing.
		for (int i = 1; i < currentLinks.Count; i++) {
			TileBehaviour lastTile = currentLinks[i - 1];
			TileBehaviour thisTile = currentLinks[i];
			
			int distX = Mathf.Abs(thisTile.BoardPosX - lastTile.BoardPosX);
			int distY = Mathf.Abs(thisTile.BoardPosY - lastTile.BoardPosY);
			// Manhattan distance of 1 means side by side; a diagonal neighbour is one apart on both
			// axes.
			int distMan = distX + distY;
			
			if (distX == 1 && distY == 1) {
				// touching diagonal, 
				newInfo.NumDiagLinks++;
				consecDiagLinks++;
				if (consecOrthoLinks > newInfo.MaxConsecutiveOrthoLinks) {
					newInfo.MaxConsecutiveOrthoLinks = consecOrthoLinks;
				}
				consecOrthoLinks = 0;
				// worth twice as much
				newInfo.ScoreFromLinks += this.PointsPerDiagonalUnit;
			} else if (distMan == 1) {
				// touching orthogonally
				newInfo.NumOrthoLinks++;
				consecOrthoLinks++;
				
				if (consecDiagLinks > newInfo.MaxConsecutiveDiagLinks) {
					newInfo.MaxConsecutiveDiagLinks = consecDiagLinks;
				}
				consecDiagLinks = 0;
				newInfo.ScoreFromLinks += this.PointsPerOrthogonalUnit;
			} else {
				Debug.LogWarning("No support for scoring a link distance of:" + distMan);
			}
		}
		// The run that lasts to the chain's end is recorded here.
		if (consecOrthoLinks > newInfo.MaxConsecutiveOrthoLinks) {
			newInfo.MaxConsecutiveOrthoLinks = consecOrthoLinks;
		}
		if (consecDiagLinks > newInfo.MaxConsecutiveDiagLinks) {
			newInfo.MaxConsecutiveDiagLinks = consecDiagLinks;
		}
		
		// Example: 3 orthogonal and 2 diagonal links give 3*10 + 2*14.14 = 58.28 distance units
		// with the default values.
		newInfo.DistanceFromLinks = ((newInfo.NumOrthoLinks * this.DistPerOrthogonalUnit ) + 
                                     ( newInfo.NumDiagLinks * this.DistPerDiagonalUnit ));

		return newInfo;
	}

}
