/*
 * A Unity component that adds a sequence-matching rule set on top of the GameLogic on the same
 * GameObject. It draws a target sequence of tile types (HayMaker) and judges each drag against it,
 * in exact order or as the same multiset of types. It scores completed sequences, counts levels
 * and keeps per-difficulty stats in PlayerPrefs. Awake wires GameLogic and board events to the
 * handlers below and installs three mechanic overrides that gate drags and detonations. When the
 * board is built or tiles are restored after a detonation, a fresh SequenceInfo is drawn. Drag
 * changes refresh SequenceTileDisplayer, a successful detonation scores and may level up, and
 * pause or quit saves stats.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using System.Linq;
using UnityEngine;
using SharedGameHelpers;

/// <summary>
/// Each callback below reads or replaces the shared SequenceInfo and GameStats, so the current
/// target sequence is whatever HayMaker last returned.
/// </summary>
public class SequenceMatchingMechanics : CoreMonoBehaviour
{
	/// <summary>
	/// OrderedMatch means an exact positional match. UnorderedMatch means the same type counts in
	/// any order.
	/// </summary>
	public enum ESequenceMatchType
	{
		NoMatch,
		UnorderedMatch,
		OrderedMatch
	}

	[Serializable]
	public class TileStats
	{
		public ETileType TileType;
		public int TileCount;

		public TileStats(ETileType newTileType)
		{
			TileType = newTileType;
			TileCount = 0;
		}
	}

	[Serializable]
	public class TileFlipFlopStats
	{
		public ETileType FirstTileType;
		public ETileType SecondTileType;
		public int FlipFlopCount;
	}

	[Serializable]
	public class SequenceMatchingStats
	{
		public int FlipFlopsExecuted = 0;
		public int CurrentScore = 0;
		public int NumOrthoLinks = 0;
		public int NumDiagonalLinks = 0;
		public int NumTileDetonationsChains = 0;
		public int NumTilesDestroyedByDetonation = 0;
		public int TotalDifficultyCompletedSequences = 0;
		public int LevelCompletedSequences = 0;
		public int FlipFlopsSinceLastCompletedSequence = 0;
		public int CurrentPlayerLevel = 0;
		public float GameTimeSeconds = 0.0f;

		public List<TileFlipFlopStats> FlipFlopStats = new List<TileFlipFlopStats>();
		public List<TileStats> TileStats = new List<TileStats>();
	}

	/// <summary>
	/// Passed by name through SendMessage to CreateSequenceCompletedLabel. NewPlayerLevel is only
	/// shown when IncreasedLevel is true.
	/// </summary>
	public struct SequenceCompletedLabelArgs
	{
		public SequenceMatchingMechanics.ESequenceMatchType MatchType;
		public bool IncreasedLevel;
		public int NewPlayerLevel;

		public SequenceCompletedLabelArgs(SequenceMatchingMechanics.ESequenceMatchType matchType)
		{
			MatchType = matchType;
			IncreasedLevel = false;
			NewPlayerLevel = 0;
		}

		public SequenceCompletedLabelArgs(SequenceMatchingMechanics.ESequenceMatchType matchType, bool playerlevelup, int newLevel)
		{
			MatchType = matchType;
			IncreasedLevel = playerlevelup;
			NewPlayerLevel = newLevel;
		}
	}

	[Serializable]
	//this is an unsorted grouping of tiles
	//holds some extra stuff for ordering
	public class SequenceHolder
	{
		public List<TileStats> TilesInSequence = new List<TileStats>(); //the counts for each tile type in the combination
		public List<ETileType> TileTypeOrder = new List<ETileType>(); //for ordered matches

		//debug
		public List<TileStats> DebugDetSummary;
		/// <summary>
		/// Together with DebugDetSummary, this is overwritten by each IsUnorderedTileMatch call
		/// with the drag's and the sequence's per-type counts, for inspection.
		/// </summary>
		public List<TileStats> DebugSeqSummary;

		public bool HasTileType(ETileType tileType)
		{
			var item = TilesInSequence.Find(ts => ts.TileType == tileType);
			// A type present with a count of zero still reports false.
			return item != null && item.TileCount > 0;
		}

		public bool HasTileSequenceSetup()
		{
			return TilesInSequence.Count > 0;
		}

		public bool IsMatchOfSomeForm(List<TileBehaviour> tilesSequenceToCheck)
		{
			ESequenceMatchType dum;
			return IsMatchOfSomeFormGetType(tilesSequenceToCheck, out dum);
		}

		/// <summary>
		/// Returns false and logs an error for any enum value the switch does not list.
		/// </summary>
		public bool IsMatchOfSomeFormGetType(List<TileBehaviour> tilesSequenceToCheck, out ESequenceMatchType matchType)
		{
			matchType = GetMatchTypeForGroup(tilesSequenceToCheck);
			switch (matchType)
			{
				case ESequenceMatchType.OrderedMatch:
				case ESequenceMatchType.UnorderedMatch:
					return true;
				case ESequenceMatchType.NoMatch:
					return false;
			}
			Debug.LogError("Unrecognized match type:" + matchType.ToString());
			return false;
		}

		public ESequenceMatchType GetMatchTypeForGroup(List<TileBehaviour> tilesSequenceToCheck)
		{
			// The ordered test runs first, so a drag that matches in order reports OrderedMatch
			// even though it would also pass the unordered test.
			if (IsOrderedTileMatch(tilesSequenceToCheck))
			{
				return ESequenceMatchType.OrderedMatch;
			}
			else if (IsUnorderedTileMatch(tilesSequenceToCheck))
            {
                return ESequenceMatchType.UnorderedMatch;
			}
			return ESequenceMatchType.NoMatch;
		}
	
		/// <summary>
		/// The length of the ordered list, which is also the total tile count.
		/// MechanicCanTileJoinDragImpl uses it as the drag cap.
		/// </summary>
		public int SequenceSize()
		{
			return TileTypeOrder.Count;
		}

		public void AddTileTypeToSequence(ETileType tileType)
		{
			// The ordered list keeps every occurrence, while the count list merges repeats. For
			// example, Red, Red, Blue gives order [Red, Red, Blue] and counts {Red:2, Blue:1}.
			TileTypeOrder.Add(tileType);
			
			var item = TilesInSequence.Find(ts => ts.TileType == tileType);
			if (item == null)
			{
				item = new TileStats(tileType);
				TilesInSequence.Add(item);
			}
			item.TileCount++;
		}

		/// <summary>
		/// Requires the same length and the same type at every index. A drag longer than the
		/// sequence sets hasFailure at the first index past the end. A shorter one leaves ourHits
		/// below the sequence length. An empty drag matches only an empty sequence.
		/// </summary>
		public bool IsOrderedTileMatch(List<TileBehaviour> detonatingTiles)
		{
			bool hasFailure = false;
			int ourHits = 0;
			int sequenceInOrderCount = TileTypeOrder.Count;
			for (int i = 0; i < detonatingTiles.Count; i++)
			{
				if (i < TileTypeOrder.Count && TileTypeOrder[i] == detonatingTiles[i].TileType)
				{
					ourHits++;
				}
				else
				{
					hasFailure = true;
				}
			}

			if (ourHits == sequenceInOrderCount && !hasFailure)
			{
				return true;
			}
			return false;
		}

		public bool IsUnorderedTileMatch(List<TileBehaviour> detonatingTiles)
		{	
			//reset our tiles counts
			List<TileStats> detTileCounts = new List<TileStats>();
			// A fresh per-type count is built from the drag on every call, so nothing carries over
			// between checks.
			foreach (var tile in detonatingTiles)
			{
				var item = detTileCounts.Find(ts => ts.TileType == tile.TileType);
				if (item == null)
				{
					item = new TileStats(tile.TileType);
					detTileCounts.Add(item);
				}
				item.TileCount++;
			}

			DebugDetSummary = detTileCounts;
			var tileCountForSeq = CreateTotalTileCountForSequence();
			DebugSeqSummary = tileCountForSeq;

			int seqTotalTiles = tileCountForSeq.Count;
			int foundHits = 0;
			bool hasFailure = false;
			// Each distinct type in the drag must appear in the sequence with the identical count.
			// Any extra type or count mismatch stops the loop.
			foreach (var detTile in detTileCounts)
			{
				var seqInfo = tileCountForSeq.Find(item => item.TileType == detTile.TileType);
				if (seqInfo == null || seqInfo.TileCount != detTile.TileCount)
            	{
            		hasFailure = true;
            		break;
            	}
            	else
            	{
            		foundHits++;
            	}
			}

			// foundHits equal to the sequence's distinct-type count rules out a drag that lacks
			// some sequence type. For example, sequence {Red:2, Blue:1} with drag Blue, Red, Red
			// gives two hits out of two and matches. Drag Red, Blue fails on Red 1 versus 2.
			if (foundHits == seqTotalTiles && !hasFailure)
            {
            	return true;
            }
			return false;
		}

		/// <summary>
		/// Builds new TileStats objects summed by type from TilesInSequence. The comparison and
		/// DebugSeqSummary then never share objects with the holder's own counts.
		/// </summary>
		public List<TileStats> CreateTotalTileCountForSequence()
	    {
	    	List<TileStats> tileCounts = new List<TileStats>();
	    	foreach (var tileInSeq in TilesInSequence)
			{
				var item = tileCounts.Find(ts => ts.TileType == tileInSeq.TileType);
				if (item == null)
				{
					item = new TileStats(tileInSeq.TileType);
					tileCounts.Add(item);
				}
				item.TileCount += tileInSeq.TileCount;
			}
			return tileCounts;
	    }
	}

	private GameLogic TheGameLogic;

	//object page config vars
	public List<ETileType> TilesToUse = new List<ETileType>();
	/// <summary>
	/// The length of each generated sequence. The difficulty settings applied in Awake overwrite
	/// the inspector value with 3, 4 or 5.
	/// </summary>
	public int NumTilesInCombinations = 5;
	public SequenceMatchingStats GameStats = new SequenceMatchingStats();
	public GameBoardCubeVisualizer BoardTileCreator;
	public SequenceMatchingUiBridge UiBridge;
	public SequenceMatchingUiTileDisplayer SequenceTileDisplayer;

	public AudioClipPlayer AudioPlayer;
	public FloatingTextFactoryNGUI FloatingTextFactory;

	//how many links on explode 
	public int TotalLinkDistExploded { get; set; }

	public bool GameActive { get; set; }
	/// <summary>
	/// When true, a successful detonation regenerates the whole board instead of restoring only the
	/// exploded tiles. See OnBoardRestoredAfterDetonation and OnNotifyRestoreTilesAfterExploded.
	/// </summary>
	public bool RegenBoardOnMatchSuccess = false;

	protected int UnorderedMatches = 0;
	protected int OrderedMatches = 0;

	//State Cheanges
	private bool DoBoardRegenAndStuffForNewLevel = false;

	//Sequence matching state
	protected int StartLevel = 1;
	/// <summary>
	/// Replaced wholesale by HayMaker. Every matching check and the drag-size cap read whichever
	/// holder is current.
	/// </summary>
	public SequenceHolder SequenceInfo = new SequenceHolder();
	
	/// <summary>
	/// Points added to CurrentScore per completed sequence. An ordered match is worth double an
	/// unordered one here.
	/// </summary>
	protected int SeqScoreOrderedMatch = 200;
	protected int SeqScoreUnorderedMatch = 100;

	//config variables
	public bool LimitDragToSequenceSize = true;

	//GameStats KEYS
	//notice these are all generic keys, each difficulty will get a prefix prepended to them at load time
	private string Key_GameTimeSeconds = "SeqMatch_GameTime";
    /// <summary>
    /// Each key is stored as prefix plus key. For example, Hard difficulty reads and writes the
    /// score under "Hard_SeqMatch_Score", so each difficulty keeps separate progress.
    /// </summary>
    private string Key_NumTileDetonationsChains = "SeqMatch_NumTileDetonationsChains";
    private string Key_NumTilesDestroyedByDetonation = "SeqMatch_NumTilesDestroyedByDetonation";
    private string Key_TotalDifficultyCompletedSequences = "SeqMatch_TotalDifficutlyCompSeqs";
    private string Key_LevelCompletedSequences = "SeqMatch_LevelCompSeqs";
    private string Key_CurrentPlayerLevel = "SeqMatch_PlayerLev";
    private string Key_CurrentScore = "SeqMatch_Score";
    
    //DIFFICULTY prefixes
    private string DifficultyPrefixEasy = "Easy_";
    /// <summary>
    /// Chosen by GetStatPrefixForDifficulty from the difficulty passed in by
    /// SequenceMatchingDifficulty.
    /// </summary>
    private string DifficultyPrefixMedium = "Medium_";
    private string DifficultyPrefixHard = "Hard_";

	//how many sequences at a level
	protected int GetNumSequencesForNextLevel(int currentLevel)
	{
		// Step thresholds on the level before it increments. For example, level 7 needs 5
		// sequences and level 25 needs 10. From 40 upward it stays at 20.
		if (currentLevel < 5) { return 3; }
		if (currentLevel < 10){ return 5; }
		if (currentLevel < 20){ return 8; }
		if (currentLevel < 30){ return 10; }
		if (currentLevel < 40){ return 15; }
		if (currentLevel < 60){ return 20; }
		return 20;
	}
	
	protected override void Awake()
	{
		base.Awake();
		// GameLogic must be on the same GameObject. Every subscription and override below depends
		// on it.
		TheGameLogic = GetComponent<GameLogic>();
		TheGameLogic.NotifyTileDetonation += OnTileDetonationStart;
		TheGameLogic.NotifyTileDetonationComplete += OnTileDetonationComplete;
		TheGameLogic.NotifyNotEnoughTileDetonation += OnNotEnoughForTileDetonation;
		TheGameLogic.NotifyPreDetonationForTileBehaviour += OnPreDetonationForTile;
		TheGameLogic.NotifyTileFlipFlopStarted += OnTileFlipFlopStarted;
		TheGameLogic.NotifyAddedTileToDragList += OnTileAddedToDragList;
		TheGameLogic.NotifyFinishRemovingTilesFromDragList += OnTilesRemovedFromDragList;
		TheGameLogic.NotifyTilePressed += OnTilePressed;
		TheGameLogic.NotifyTileDetonationDeniedByMechanic += OnTileDetonationDeniedByMechanic;
		TheGameLogic.NotifyBoardRestoredAfterDetonation += OnBoardRestoredAfterDetonation;
		TheGameLogic.NotifyRestoreTilesAfterExploded += OnNotifyRestoreTilesAfterExploded;

		//mechanic overrides
		TheGameLogic.MechanicCanTileJoinDrag = MechanicCanTileJoinDragImpl;
		TheGameLogic.MechanicGetLineColor = MechanicGetLineColorImpl;
		TheGameLogic.MechanicCanDetonateTilesForDrag = MechanicCanDetonateTilesForDragImpl;

		BoardTileCreator.CustomConfigureTilesForStart += OnConfigureTilesForStart;
		BoardTileCreator.NotifyBoardTilesSetupComplete += OnTilesInitialSetupComplete;

		// Runs in Awake so the difficulty's board size and sequence length are set, and saved
		// stats loaded, before the board and first sequence are built.
		SetInitialGameValuesForAwake();

		if (TilesToUse.Count == 0)
		{
			Debug.LogError("TilesToUse must have at least 1 element so the mechanic can create tiles");
		}
	}

	protected override void Start()
	{
		base.Start();
	}

	void OnApplicationPause(bool paused)
	{
		// Stats are written when the app is paused and read back on resume, so the in-memory
		// values follow PlayerPrefs after a resume.
		if (paused)
		{
			SaveStats();
		}
		else
		{
			LoadStats();
		}
	}

	void OnApplicationQuit()
	{
		SaveStats();
	}

	void Update()
	{
		// Keyboard shortcuts. S draws a new sequence, D regenerates the board, and F, G and H show
		// the completion label for an ordered, unordered and level-up case.
		if (Input.GetKeyDown("s"))
		{
			SequenceInfo = HayMaker();
		}

		if (Input.GetKeyDown("d"))
		{
			RegenerateBoard();
		}

		if (Input.GetKeyDown("f"))
		{
			SendMessage("CreateSequenceCompletedLabel", new SequenceCompletedLabelArgs(ESequenceMatchType.OrderedMatch), SendMessageOptions.RequireReceiver);
		}
		if (Input.GetKeyDown("g"))
		{
			SendMessage("CreateSequenceCompletedLabel", new SequenceCompletedLabelArgs(ESequenceMatchType.UnorderedMatch), SendMessageOptions.RequireReceiver);	
		}
		if (Input.GetKeyDown("h"))
		{
			SendMessage("CreateSequenceCompletedLabel", new SequenceCompletedLabelArgs(ESequenceMatchType.OrderedMatch, true, 7), SendMessageOptions.RequireReceiver);	
		}

		//keep time
		float dt = Time.deltaTime;
		// Time accumulates only while GameActive is true, which StartOrResumeGame and PauseGame
		// toggle.
		if (GameActive)
		{
			GameStats.GameTimeSeconds += dt;
		}

		//update the ui
		if (UiBridge != null)
		{
			// The UI is refreshed from GameStats every frame. The false passed for the score is
			// the non-animated path, while OnTileDetonationStart passes true after scoring.
			UiBridge.UpdateTimeValue(GameStats.GameTimeSeconds);
			UiBridge.UpdateScoreValue(GameStats.CurrentScore, false);
			UiBridge.UpdateSequencesCompleteValue(GameStats.TotalDifficultyCompletedSequences);
			UiBridge.UpdateLevelProgress(GameStats.CurrentPlayerLevel, GameStats.LevelCompletedSequences, GetNumSequencesForNextLevel(GameStats.CurrentPlayerLevel));
		}
	}

	private void RegenerateBoard()
	{
		// The tile list is captured before the coroutine starts, and the coroutine works on this
		// snapshot.
		List<TileBehaviour> boardTiles = GetListOfTileBehaviours();
		TheGameLogic.DetargetSelectedTileForReason(ETileUnSelectReason.BoardRegenerated);
		StartCoroutine(RegenerateBoardCoroutine(boardTiles));
	}

	private IEnumerator RegenerateBoardCoroutine(List<TileBehaviour> boardTiles)
	{
		// The wait after the loop equals this tween time, so the second loop runs once the shrink
		// tweens have had their full duration.
		float shrinkTime = 0.35f;
		int totalTilesCount = boardTiles.Count;

		for (int i=0; i < totalTilesCount; i++)
		{
			TileBehaviour boardTile = boardTiles[i];
			
			if (boardTile.TileVisibleProxy != null)
			{
				Transform tranny = boardTile.TileVisibleProxy.transform;
				// The tween path runs from no offset to minus the current local scale, and the
				// completion callback destroys the visible proxy.
				Vector3[] pathy = {Vector3.zero, -tranny.localScale};
				
				Tween shrinkTween = new Tween(tranny, shrinkTime, new TweenConfig().scalePath(new GoSpline(pathy, true), true),
					(cw) => {
							boardTile.DestroyTileVisibleProxy();
					});
				Go.addTween(shrinkTween);
				shrinkTween.play();					
			}		
		}
		yield return new WaitForSeconds(shrinkTime);

		// Every tile has its proxy destroyed here, including tiles skipped above, and is then
		// given a random type from TilesToUse and played its spawn scale-up.
		for (int i=0; i < totalTilesCount; i++)
		{
			TileBehaviour boardTile = boardTiles[i];
			boardTile.DestroyTileVisibleProxy();
			CreateRandomTileType(boardTile);
			boardTile.TileVisibleProxy.PlayTileSpawnInScaleUp();
		}
		// The new target is drawn from the regenerated board, so its types exist on the board.
		SequenceInfo = HayMaker();
	}

	//used by UI to start/pause game logic
	//this logic also gets paused when UI pops up, like paused, uk'
	public void StartOrResumeGame()
	{
		// Input and the game clock are switched together, so pausing stops both drags and time
		// accumulation.
		TheGameLogic.BoardAcceptingInput = true;
		GameActive = true;
	}

	public void PauseGame()
	{
		TheGameLogic.BoardAcceptingInput = false;
		GameActive = false;
	}	

	#region Delegates
	protected bool CanTileLinkToTile(TileBehaviour tile1, TileBehaviour tile2)
	{
		// The only rule this mechanic adds for linking is that both tiles exist. Adjacency and
		// other limits are left to the caller.
		if (tile1 == null || tile2 == null)
		{
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Installed as each tile's restore callback, so an exploded tile comes back as a random type
	/// from TilesToUse. The detonation id is not used.
	/// </summary>
	protected void GetTileTypeToUseAfterExplode(TileBehaviour me, int detonationId)
	{
		CreateRandomTileType(me);
	}
	#endregion

	#region Delegate/Coroutine helpers/actions
	protected void CreateRandomTileType(TileBehaviour me)
	{
		me.SetTileType(GetRandomTileFromTilesToUse());
	}
	
	#endregion

	#region action stuff
	private void OnConfigureTilesForStart(List<TileBehaviour> newTiles)
	{
		// Runs on board creation. Each tile gets this component's restore and link delegates plus
		// a random starting type.
		foreach(var item in newTiles)
		{
			item.CustomRestoreTileAfterExplosion = GetTileTypeToUseAfterExplode;
			item.CanLinkToTileDel = CanTileLinkToTile;
			item.SetTileType(GetRandomTileFromTilesToUse());
		}
	}

	private void OnTilesInitialSetupComplete(List<TileBehaviour> newTiles)
	{
		// The first target sequence is drawn only after the board's tiles exist, because HayMaker
		// picks from their types.
		SequenceInfo = HayMaker();

	}

	private void OnTileFlipFlopStarted(TileBehaviour selectedTile, TileBehaviour flipTile)
	{
		// The match is checked in both directions, so selecting A onto B and B onto A update the
		// same entry.
		var item = GameStats.FlipFlopStats.Find(ffs => (ffs.FirstTileType == selectedTile.TileType && ffs.SecondTileType == flipTile.TileType)
													 || (ffs.FirstTileType == flipTile.TileType && ffs.SecondTileType == selectedTile.TileType));
		if (item == null)
		{
			item = new TileFlipFlopStats();
			item.FirstTileType = selectedTile.TileType;
			item.SecondTileType = flipTile.TileType;
			GameStats.FlipFlopStats.Add(item);
		}

		item.FlipFlopCount++;
		GameStats.FlipFlopsExecuted++;
		// This counter is reset to zero whenever a sequence is completed in OnTileDetonationStart.
		GameStats.FlipFlopsSinceLastCompletedSequence++;

		if (AudioPlayer != null)
		{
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

	private void OnTileAddedToDragList(TileBehaviour tile, int newDragCount)
	{
		// The first tile in a drag skips this sound, because OnTilePressed plays the same alias on
		// press.
		if (AudioPlayer != null && newDragCount != 1)
		{
			AudioPlayer.PlaySoundByAlias("TileAddedToDrag");
		}
		// Each time a tile joins, the displayer gets the whole current drag and whether it already
		// matches the target in either form.
		SequenceTileDisplayer.UpdateCurrentDisplayForSelectionMatchesTilesButNotOrder(TheGameLogic.SelectedTilesInDrag, SequenceInfo.IsMatchOfSomeForm(TheGameLogic.SelectedTilesInDrag));
	}
 
	private void OnTilesRemovedFromDragList(List<TileBehaviour> newDragList)
	{
		if (AudioPlayer != null)
		{
			AudioPlayer.PlaySoundByAlias("TileRemovedFromDrag");
		}

		//update graphics crap
		SequenceTileDisplayer.UpdateCurrentDisplayForSelectionMatchesTilesButNotOrder(TheGameLogic.SelectedTilesInDrag, SequenceInfo.IsMatchOfSomeForm(TheGameLogic.SelectedTilesInDrag));
	}

	private void OnPreDetonationForTile(GameLogic.PreTileDetonationData detData)
	{
		if (AudioPlayer != null)
		{
			// For a multi-tile detonation the sound plays only for sequential detonations or for
			// sequence id 0, rather than once per tile.
			if (detData.IsSequential || detData.DetonationSequenceId == 0)
			{
				AudioPlayer.PlaySoundByAlias("TileDetonation");
			}
		}
	}

	private void OnNotEnoughForTileDetonation(int count)
	{
		if (AudioPlayer != null)
		{
			AudioPlayer.PlaySoundByAlias("TileDetonationFailed");
		}
		SequenceTileDisplayer.ResetCurrentDisplayCountToZero();
	}

	private void OnTileDetonationDeniedByMechanic(GameLogic.TileDetonationDeniedByMechanicArgs args)
	{
		if (AudioPlayer != null)
		{
			AudioPlayer.PlaySoundByAlias("TileDetonationFailed");
		}

		// A denied detonation clears each tile's drag state here before the display count is
		// reset.
		foreach (var tile in args.TilesInDetonation)
		{
			tile.TileRemovedFromDrag();
		}
		SequenceTileDisplayer.ResetCurrentDisplayCountToZero();
	}

	private void OnBoardRestoredAfterDetonation(int detonationId)
	{
		// With regeneration enabled, the whole board is rebuilt once GameLogic reports the board
		// restored after a detonation.
		if (this.RegenBoardOnMatchSuccess)
		{
			RegenerateBoard();
		}
	}

	private void OnTileDetonationStart(List<TileBehaviour> detonatingTiles, int detonationId)
	{
		// Link statistics accumulate across detonations, and each detonation counts as one chain.
		var linkInfo = SharedLogic.GetChainSummaryInfo(detonatingTiles);
		GameStats.NumOrthoLinks += linkInfo.NumOrthoLinks;
		GameStats.NumDiagonalLinks += linkInfo.NumDiagLinks;
		GameStats.NumTileDetonationsChains++;
		GameStats.NumTilesDestroyedByDetonation += detonatingTiles.Count;

		//increment our total tiles count for each type in this match
		List<TileStats> detTileCounts = new List<TileStats>();
		foreach (var tile in detonatingTiles)
		{
			var item = detTileCounts.Find(ts => ts.TileType == tile.TileType);
			if (item == null)
			{
				item = new TileStats(tile.TileType);
				detTileCounts.Add(item);
			}
			item.TileCount++;
		}

		//increment our tile stats
		foreach (var tile in detonatingTiles)
		{
			// These per-type totals accumulate in GameStats.TileStats over the session and are not
			// saved by SaveStats.
			var item = GameStats.TileStats.Find(ts => ts.TileType == tile.TileType);
			if (item == null)
			{
				item = new TileStats(tile.TileType);
				GameStats.TileStats.Add(item);
			}
			item.TileCount++;
		}

		ESequenceMatchType matchType;
		// The same match test that allowed the detonation is run again on the detonating tiles to
		// pick the score and label.
		if (SequenceInfo.IsMatchOfSomeFormGetType(detonatingTiles, out matchType))
		{
			GameStats.TotalDifficultyCompletedSequences++;
			GameStats.LevelCompletedSequences++;
			// All three counters are updated before the level check, so the sequence just
			// completed counts toward the threshold.
			GameStats.FlipFlopsSinceLastCompletedSequence = 0;
			SequenceTileDisplayer.DestroyCurrentDisplay();
			if (matchType == ESequenceMatchType.OrderedMatch)
			{
				OrderedMatches++;
				GameStats.CurrentScore += SeqScoreOrderedMatch;
			}
			else if (matchType == ESequenceMatchType.UnorderedMatch)
			{
				UnorderedMatches++;
				GameStats.CurrentScore += SeqScoreUnorderedMatch;
			}

			//do we need to level up?
			bool increasePlayerLevel = HandlePlayerLevelUpCheck();
			// Delivered by name to CreateSequenceCompletedLabel on this GameObject.
			// RequireReceiver logs an error if no component handles it.
			SendMessage("CreateSequenceCompletedLabel", new SequenceCompletedLabelArgs(matchType, increasePlayerLevel, GameStats.CurrentPlayerLevel), SendMessageOptions.RequireReceiver);

			if (UiBridge != null)
			{
				UiBridge.UpdateScoreValue(GameStats.CurrentScore, true);
				UiBridge.UpdateLevelProgress(GameStats.CurrentPlayerLevel, GameStats.LevelCompletedSequences, GetNumSequencesForNextLevel(GameStats.CurrentPlayerLevel));	
			}
		}
		else
		{
			Debug.Log("no match");
			SequenceTileDisplayer.ResetCurrentDisplayCountToZero();
		}
	}

	private bool HandlePlayerLevelUpCheck()
	{
		bool playerLeveledUp = false;
		// The threshold uses the level before incrementing. For example, at level 3 the third
		// completed sequence reaches 3, raises the level to 4 and resets the progress count to 0.
		int numSeqForUpNextLevel = GetNumSequencesForNextLevel(GameStats.CurrentPlayerLevel);
		if (GameStats.LevelCompletedSequences >= numSeqForUpNextLevel)
		{	
			int oldLevel = GameStats.CurrentPlayerLevel;
			GameStats.CurrentPlayerLevel++;
			GameStats.LevelCompletedSequences = 0;

			int newLevel = GameStats.CurrentPlayerLevel;

			PlayerLevelIncrease(oldLevel, newLevel);
			playerLeveledUp = true;	
		}

		return playerLeveledUp;
	}

	private void PlayerLevelIncrease(int oldLevel, int newLevel)
	{
	}
	
	private void OnNotifyRestoreTilesAfterExploded(GameLogic logic, List<TileBehaviour> destroyedTiles, int detonationId)
	{
		// With regeneration enabled, tiles are not restored here. The full RegenerateBoard path
		// replaces them.
		if (this.RegenBoardOnMatchSuccess)
		{

		}
		else
		{		
			if (!DoBoardRegenAndStuffForNewLevel)
			{
				// Tiles are restored first, then a new sequence is drawn from the board. The
				// reverse order would pick types from a board still missing the exploded tiles.
				logic.InternalRestoreTilesAfterExploded(destroyedTiles, detonationId);
				SequenceInfo = HayMaker(true);
			}
			else
			{
				// When the flag is set, it suppresses exactly one restore and clears itself.
				DoBoardRegenAndStuffForNewLevel = false;
			}
		}
	}

	private void OnTileDetonationComplete(int detonationId)
	{
	}
	#endregion

	#region mechanic overrides
	
	private bool MechanicCanTileJoinDragImpl(TileBehaviour potentialNewTile, GameLogic logic, List<TileBehaviour> currentDragTilesNeverChange)
	{
		if (LimitDragToSequenceSize)
		{
			// Caps the drag at the sequence length. For example, with a size of 5 a sixth tile is
			// refused, so a drag can never be too long to match.
			if (currentDragTilesNeverChange.Count >= SequenceInfo.SequenceSize())
			{
				return false;
			}
		}
		return true;
	}

	private Color MechanicGetLineColorImpl(GameLogic logic)
	{
		// The line shows the good colour only while the current drag already forms a complete
		// ordered or unordered match, not for a partial one.
		if (SequenceInfo.IsMatchOfSomeForm(logic.SelectedTilesInDrag))
		{
			return logic.GoodLineColor;
		}
		return logic.BadLineColor;
	}

	private bool MechanicCanDetonateTilesForDragImpl(GameLogic logic, List<TileBehaviour> currentDragTilesNeverChange, ref string denyReason)
	{
		// This veto makes the sequence match a hard requirement for detonation. The deny reason is
		// passed back through the ref parameter.
		if (!SequenceInfo.IsMatchOfSomeForm(currentDragTilesNeverChange))
		{
			denyReason = "TILES_NOT_MATCHED";
			return false;
		}

		return true;
	}
	#endregion

	#region Tile character work
	private List<TileBehaviour> GetListOfTileBehaviours()
	{
		// Scans the whole scene for TileBehaviour objects. The order of the result is not defined,
		// which suits HayMaker's random picking.
		var tileObjs = FindObjectsOfType(typeof(TileBehaviour)) as TileBehaviour[];
		var tiles = tileObjs.ToList();
		return tiles;
	}

	private List<TileStats> FindTileTypesActive()
	{
		var tileObjs = FindObjectsOfType(typeof(TileBehaviour)) as TileBehaviour[];
		var tiles = tileObjs.ToList();

		List<TileStats> tileTypes = new List<TileStats>();

		// Builds per-type counts of every tile currently in the scene.
		foreach (TileBehaviour tile in tiles)
		{
			var item = tileTypes.Find(ts => ts.TileType == tile.TileType);
			if (item == null)
			{
				item = new TileStats(tile.TileType);
				tileTypes.Add(item);
			}
			item.TileCount++;
		}
		return tileTypes;
	}

	#endregion

	#region UI stuff

	private IEnumerator CreateSequenceCompletedLabel(SequenceCompletedLabelArgs args)
	{
		// The 0.5 second delay starts the label after the detonation begins. The label then rises
		// 150 units while fading over 2.25 seconds.
		yield return new WaitForSeconds(0.5f);	

		float moveAndFadeTime = 2.25f;

		//create our floating text label that moves up and fades away
		UILabel newLabel = FloatingTextFactory.CreateNewFloatingText();
		newLabel.text = "Good Match!";
		if (args.MatchType == ESequenceMatchType.OrderedMatch)
		{
			newLabel.text = "Perfect Match!";
		}
		newLabel.transform.localPositionTo(moveAndFadeTime, Vector3.up * 150, true);

		//pop the label's scale and shrink it away
		Vector3[] pathy = {newLabel.transform.localScale * 0.25f, newLabel.transform.localScale * 0.75f, Vector3.zero};
		// A 0.5 second scale pop along a three-point relative path, with the label destroyed one
		// second after the fade ends (3.25 seconds after creation).
		Tween tc = new Tween(newLabel.transform, 0.5f, new TweenConfig().scalePath(new GoSpline(pathy, false), true), null);
		Go.addTween(tc);
		tc.play();

		TweenAlpha.Begin(newLabel.gameObject, moveAndFadeTime, 0);

		Destroy(newLabel.gameObject, moveAndFadeTime + 1.0f);
		
		if (AudioPlayer != null)
		{
			AudioPlayer.PlaySoundByAlias("SequenceMatchSuccess");
		}

		//check to see if we leveled up for displaying
		if (args.IncreasedLevel)
		{
			//wait some
			yield return new WaitForSeconds(moveAndFadeTime * 0.6f);

			//player level up text
			UILabel levelUpLabel = FloatingTextFactory.CreateNewFloatingText();
			// The level-up label appears 1.35 seconds (0.6 × 2.25) after the match label, begins
			// fading 1.5 seconds later and is destroyed 2 seconds after the fade begins.
			levelUpLabel.text = string.Format("Unlocked{0}Level {1}!", System.Environment.NewLine, args.NewPlayerLevel);

			Vector3 levelOriginalLocalScale = levelUpLabel.transform.localScale;
			Vector3[] pathy2 = {levelOriginalLocalScale * 0.25f, levelOriginalLocalScale * 0.75f, levelOriginalLocalScale * 0.25f};
			Tween levelTc = new Tween(levelUpLabel.transform, 1.0f, new TweenConfig().scalePath(new GoSpline(pathy2, false), true), null);
			Go.addTween(levelTc);
			levelTc.play();

			yield return new WaitForSeconds(1.5f);
			TweenAlpha.Begin(levelUpLabel.gameObject, 1.0f, 0);

			Destroy(levelUpLabel.gameObject, 1.0f + 1.0f);
		}
	}

	#endregion

	#region Game Stats and difficulty settings

	private SequenceMatchingDifficulty.EGameDifficulty GetGameDifficulty(SequenceMatchingDifficulty.EGameDifficulty defaultDiffculty = SequenceMatchingDifficulty.EGameDifficulty.Hard)
	{
		// Falls back to the given default, Hard in every shown call, when no transfer object is
		// present.
		SequenceMatchingDifficulty.EGameDifficulty difficuty = defaultDiffculty;
		var settingsTransferObject = SequenceMatchingDifficulty.GetLevelTransferObject();
		if (settingsTransferObject != null)
		{
			difficuty = settingsTransferObject.Difficulty;
		}

		return difficuty;
	}

	private void SetInitialGameValuesForAwake()
	{
		GameActive = false;
		SetInitialSettingsBasedOnDifficultyForAwake();
		TheGameLogic.MinLinksForDetonation = 2;
		// GameStats is recreated, so inspector values are discarded. LoadStats then overwrites the
		// persisted fields, defaulting the level to StartLevel.
		GameStats = new SequenceMatchingStats();
		GameStats.CurrentPlayerLevel = StartLevel;
		LoadStats();
	}

	private void SetInitialSettingsBasedOnDifficultyForAwake()
	{
		var settingsTransferObject = SequenceMatchingDifficulty.GetLevelTransferObject();
		if (settingsTransferObject != null)
		{
			Debug.Log("Passed In Difficulty of:" + settingsTransferObject.Difficulty);
			var difficulty = settingsTransferObject.Difficulty;
			// Each difficulty sets the sequence length and a square board. Easy uses 3 on 4×4,
			// Medium 4 on 5×5 and Hard 5 on 6×6.
			switch(difficulty)
			{
			case SequenceMatchingDifficulty.EGameDifficulty.Easy:
				UpdateSettingsForEasy();
				break;
			case SequenceMatchingDifficulty.EGameDifficulty.Medium:
				UpdateSettingsForMedium();
				break;
			case SequenceMatchingDifficulty.EGameDifficulty.Hard:
				UpdateSettingsForHard();
				break;
			default:
				Debug.LogWarning("Unrecognized difficulty:" + settingsTransferObject.Difficulty);
				break;
			}
		}
		else
		{
			Debug.Log("No passed in difficulty present");
		}

	}

	private void UpdateSettingsForEasy()
	{
		NumTilesInCombinations = 3;
		BoardTileCreator.GameHolder.InitBoardSizeX = 4;
		BoardTileCreator.GameHolder.InitBoardSizeY = 4;
	}

	private void UpdateSettingsForMedium()
	{
		NumTilesInCombinations = 4;
		BoardTileCreator.GameHolder.InitBoardSizeX = 5;
		BoardTileCreator.GameHolder.InitBoardSizeY = 5;
	}

	private void UpdateSettingsForHard()
	{
		NumTilesInCombinations = 5;
		BoardTileCreator.GameHolder.InitBoardSizeX = 6;
		BoardTileCreator.GameHolder.InitBoardSizeY = 6;
	}

	private string GetStatPrefixForDifficulty(SequenceMatchingDifficulty.EGameDifficulty difficulty)
	{
		switch(difficulty)
		{
		case SequenceMatchingDifficulty.EGameDifficulty.Easy:
			return DifficultyPrefixEasy;
		case SequenceMatchingDifficulty.EGameDifficulty.Medium:
			return DifficultyPrefixMedium;
		case SequenceMatchingDifficulty.EGameDifficulty.Hard:
			return DifficultyPrefixHard;
		}
		Debug.LogError("Unknown game difficulty, defaulting to hard stats");
		// For an unlisted difficulty this returns String.Empty, so the keys are used without any
		// prefix.
		return string.Empty;
	}

	private void LoadStats()
	{
		// The difficulty is looked up again on every load and save, so the keys follow the current
		// transfer object.
		var difficulty = GetGameDifficulty(SequenceMatchingDifficulty.EGameDifficulty.Hard);
		string difficultyPrefix = GetStatPrefixForDifficulty(difficulty);

		Debug.Log(string.Format("for difficulty: {0} prefix: ({1}) example ({2})", difficulty, difficultyPrefix, difficultyPrefix + Key_GameTimeSeconds));

		GameStats.GameTimeSeconds = PlayerPrefs.GetFloat(difficultyPrefix + Key_GameTimeSeconds, 0);

		GameStats.NumTileDetonationsChains = PlayerPrefs.GetInt(difficultyPrefix + Key_NumTileDetonationsChains, 0);

		GameStats.NumTilesDestroyedByDetonation = PlayerPrefs.GetInt(difficultyPrefix + Key_NumTilesDestroyedByDetonation, 0);

		GameStats.TotalDifficultyCompletedSequences = PlayerPrefs.GetInt(difficultyPrefix + Key_TotalDifficultyCompletedSequences, 0);
		
		GameStats.LevelCompletedSequences = PlayerPrefs.GetInt(difficultyPrefix + Key_LevelCompletedSequences, 0);
		
		// A missing key yields StartLevel rather than 0, so a new profile starts at level 1.
		GameStats.CurrentPlayerLevel = PlayerPrefs.GetInt(difficultyPrefix + Key_CurrentPlayerLevel, StartLevel);

		GameStats.CurrentScore = PlayerPrefs.GetInt(difficultyPrefix + Key_CurrentScore, 0);

		Debug.Log("Loaded stats for: " + difficulty);
	}

	/// <summary>
	/// Writes the same seven keys LoadStats reads. Any field added to one method must be added to
	/// the other to persist.
	/// </summary>
	private void SaveStats()
	{
		var difficulty = GetGameDifficulty(SequenceMatchingDifficulty.EGameDifficulty.Hard);
		string difficultyPrefix = GetStatPrefixForDifficulty(difficulty);
		
		Debug.Log(string.Format("for difficulty: {0} prefix: ({1}) example ({2})", difficulty, difficultyPrefix, difficultyPrefix + Key_GameTimeSeconds));

		PlayerPrefs.SetFloat(difficultyPrefix + Key_GameTimeSeconds, GameStats.GameTimeSeconds);

		PlayerPrefs.SetInt(difficultyPrefix + Key_NumTileDetonationsChains, GameStats.NumTileDetonationsChains);
		
		PlayerPrefs.SetInt(difficultyPrefix + Key_NumTilesDestroyedByDetonation, GameStats.NumTilesDestroyedByDetonation);
		
		PlayerPrefs.SetInt(difficultyPrefix + Key_TotalDifficultyCompletedSequences, GameStats.TotalDifficultyCompletedSequences);
		
		PlayerPrefs.SetInt(difficultyPrefix + Key_LevelCompletedSequences, GameStats.LevelCompletedSequences);
		
		PlayerPrefs.SetInt(difficultyPrefix + Key_CurrentPlayerLevel, GameStats.CurrentPlayerLevel);

		PlayerPrefs.SetInt(difficultyPrefix + Key_CurrentScore, GameStats.CurrentScore);

		Debug.Log("Saved stats: " + difficulty);
	}

	public void RequestSaveStats()
	{
		SaveStats();
	}
	#endregion

	#region Random tiles combos

	private ETileType GetRandomTileFromTilesToUse()
	{
		// Random.Range with ints excludes the upper bound, so any index is valid. An empty
		// TilesToUse makes the index fail, which Awake warns about.
		return TilesToUse[UnityEngine.Random.Range(0, TilesToUse.Count)];
	}

	/// <summary>
	/// The default, and every shown call, draws the target from tiles actually on the board.
	/// </summary>
	private SequenceHolder HayMaker(bool generateFromTilesTypesOnBoard=true)
	{
		SequenceHolder newCombo = new SequenceHolder();

		int numTilesInCombo = NumTilesInCombinations;

		//grab the tiles on the board 
		if (generateFromTilesTypesOnBoard)
		{
			List<TileBehaviour> tilesOnBoard = GetListOfTileBehaviours();
			for (int i=0; i < numTilesInCombo; i++)
			{
				// Board tiles are drawn without replacement, so a sequence can always be formed
				// from the board as it stands. The board needs at least NumTilesInCombinations
				// tiles, or indexing an emptied list fails.
				int randomIndexInBoardTiles = UnityEngine.Random.Range(0, tilesOnBoard.Count);
				TileBehaviour tileAtIndex = tilesOnBoard[randomIndexInBoardTiles];
				tilesOnBoard.RemoveAt(randomIndexInBoardTiles);

				newCombo.AddTileTypeToSequence(tileAtIndex.TileType);
			}
		}
		else
		{
			for (int i=0; i < numTilesInCombo; i++)
			{
				// This path draws from TilesToUse with repetition, so the board may not hold
				// enough of a type to complete the sequence.
				int randomIndexInTilesToUse = UnityEngine.Random.Range(0, TilesToUse.Count);
				ETileType tileTypeAtIndex = TilesToUse[randomIndexInTilesToUse];

				newCombo.AddTileTypeToSequence(tileTypeAtIndex);
			}
		}

		// The displayer is set up for the new holder before it is returned. The caller then
		// assigns it to SequenceInfo.
		SequenceTileDisplayer.SetupForNewSequence(newCombo);

		return newCombo;
	}
	#endregion


}
