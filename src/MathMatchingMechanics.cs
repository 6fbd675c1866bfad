using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SharedGameHelpers;

/// <summary>
/// Game mode for summing tiles: it fills tiles with values, picks a target sum from tiles that are
/// really on the board, and only lets a drag detonate when both its tile count and its sum hit that
/// target.
/// </summary>
public class MathMatchingMechanics : CoreMonoBehaviour 
{
	public bool GameActive { get; set; }

	private GameLogic TheGameLogic;
	
	public GameBoardCubeVisualizer BoardTileCreator;
	public MathMatchingUiBridge UiBridge;
	public MathMatchingUiTileDisplayer TileValueDisplayer;
	public SequenceMatchingUiTileDisplayer SequenceTileDisplayer;
	public AudioClipPlayer AudioPlayer;
	public FloatingTextFactoryNGUI FloatingTextFactory;


	/// <summary>
	/// Serializable, so the stats lists can be inspected in the Unity editor.
	/// </summary>
	[System.Serializable]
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

	[System.Serializable]
	public class TileFlipFlopStats
	{
		public ETileType FirstTileType;
		public ETileType SecondTileType;
		public int FlipFlopCount;
	}

	[System.Serializable]
	public class SequenceMatchingStats
	{
		public List<TileFlipFlopStats> FlipFlopStats = new List<TileFlipFlopStats>();
		public List<TileStats> TileStats = new List<TileStats>();

		public int FlipFlopsExecuted;
		public int CurrentScore;
		public int NumOrthoLinks;
		public int NumDiagonalLinks;
		public int NumTileDetonationsChains;
		public int NumTilesDestroyedByDetonation;

		public int TotalCompletedSequences;
		public int LevelCompletedSequences;
		public int FlipFlopsSinceLastCompletedSequence;

		public int CurrentPlayerLevel;
		public float GameTimeSeconds;
	}

	public List<ETileType> TilesToUse;
	public MathSequenceHolder MathSequenceInfo;
	/// <summary>
	/// Replaced in Awake, so any values set on the serialized field in the inspector are thrown
	/// away at runtime.
	/// </summary>
	public SequenceMatchingStats GameStats = new SequenceMatchingStats();

	/// <summary>
	/// Set when a sequence is matched, and read once the board is restored, so that the new
	/// target is picked from the refilled board and not from tiles that are in the middle of
	/// exploding.
	/// </summary>
	private bool GenerateNewSequenceOnDetonationComplete;
	protected int MaxNumberToUse = 10;

	/// <summary>
	/// A match scores 200 only when no flip flop happened since the last completed sequence, and
	/// 100 otherwise.
	/// </summary>
	public int SeqScoreNoFlipFlops = 200;
	public int SeqScoreWithFlipFlops = 100;

	/// <summary>
	/// When true, each target needs anywhere from 2 to NumTilesToMakeValue tiles (both ends
	/// included), and when false it always needs exactly NumTilesToMakeValue.
	/// </summary>
	public bool RandomizeTileCountForValue = true;
	protected int NumTilesToMakeValue = 4;

	/// <summary>
	/// Boxed into TileExtraDataObj, so every tile in play has to carry this struct or the casts in
	/// the sum code will throw.
	/// </summary>
	public struct MathMatchingTileExtraData
	{
		public int TileValue;
		public MathMatchingTileExtraData(int intileValue)
		{
			TileValue = intileValue;
		}
	}

	[System.Serializable]
	public class MathSequenceHolder
	{
		public int NumberTilesToConstructValue;
		public int ValueToBuild;
		public List<int> ValuesUsedToBuild = new List<int>();
		public List<TileBehaviour> TilesUsedToBuild = new List<TileBehaviour>();
		/// <summary>
		/// One "+" goes in for each value, so this list stays the same length as ValuesUsedToBuild.
		/// </summary>
		public List<string> HackOperationsString = new List<string>();
		
		public int SequenceSize()
		{
			return ValuesUsedToBuild.Count;
		}

		/// <summary>
		/// Both the count and the sum have to match; for example, a target of 12 from 3 tiles
		/// rejects 5+7 even though it sums to 12. An empty list fails on the count, because the
		/// target always needs at least 2 tiles.
		/// </summary>
		public bool TilesCountAndSumExactEqual(List<TileBehaviour> tiles)
		{
			if (tiles.Count != NumberTilesToConstructValue)
			{
				return false;
			}

			int sum = 0;
			foreach (TileBehaviour t in tiles)
			{
				MathMatchingTileExtraData data = (MathMatchingTileExtraData) t.TileExtraDataObj;
				sum += data.TileValue;
			}

			if (sum != ValueToBuild)
			{
				return false;
			}

			return true;
		}
	}
#region Unity stuff
	protected override void Awake() 
	{
		base.Awake ();
		// Needs a GameLogic on this same GameObject, and every subscription below throws if there
		// isn't one.
		TheGameLogic = GetComponent<GameLogic>();

		TheGameLogic.NotifyTileDetonation += OnTileDetonationStart;
		TheGameLogic.NotifyTileDetonationComplete +=  OnTileDetonationComplete;
		TheGameLogic.NotifyBoardRestoredAfterDetonation +=  OnBoardRestoredAfterDetonation;
		TheGameLogic.NotifyNotEnoughTileDetonation += OnNotEnoughForTileDetonation;
		TheGameLogic.NotifyPreDetonationForTileBehaviour +=  OnPreDetonationForTile;
		TheGameLogic.NotifyTileFlipFlopStarted += OnTileFlipFlopStarted;
		TheGameLogic.NotifyAddedTileToDragList +=  OnTileAddedToDragList;
		TheGameLogic.NotifyFinishRemovingTilesFromDragList += OnTilesRemovedFromDragList;
		TheGameLogic.NotifyTilePressed += OnTilePressed;
		TheGameLogic.NotifyTileDetonationDeniedByMechanic += OnTileDetonationDeniedByMechanic;
		
		// These delegates let this mechanic decide drag, colour, detonation and swap rules for
		// GameLogic.
		TheGameLogic.MechanicCanTileJoinDrag = MechanicCanTileJoinDragImpl;
		TheGameLogic.MechanicGetLineColor = MechanicGetLineColorImpl;
		TheGameLogic.MechanicCanDetonateTilesForDrag = MechanicCanDetonateTilesForDragImpl;
		TheGameLogic.MechanicCanFlipFlopTiles = MechanicCanFlipFlopTilesImpl;
		TheGameLogic.MechanicCanSelectTile = MechanicCanSelectTileImpl;

		BoardTileCreator.CustomConfigureTilesForStart += OnConfigureTilesForStart;
		BoardTileCreator.NotifyBoardTilesSetupComplete += OnTilesInitialSetupComplete;

		SetInitialGameValuesForAwake();

		// With an empty list, the Random.Range index in GetRandomTileFromTilesToUse throws at tile
		// creation, so this only logs that early.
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
	}

	void OnApplicationQuit() 
	{
	}
	
	private void Update()
	{
		// Keyboard shortcuts: S picks a new target, and D rerolls every tile on the board.
		if (Input.GetKeyDown("s"))
		{
			MathSequenceInfo = CreateNewMathSequence();
		}
		if (Input.GetKeyDown("d"))
		{
			RegenerateBoard(true);
		}

		float delta = Time.deltaTime;
		if (GameActive)
		{
			// The clock only runs while the game is active, so a paused game doesn't count toward
			// elapsed time.
			GameStats.GameTimeSeconds += delta;
		}

		// The UI gets pushed every frame, and without a tween, so the score label never animates
		// from here.
		if (UiBridge != null)
		{
			UiBridge.UpdateTimeValue(GameStats.GameTimeSeconds);
			UiBridge.UpdateScoreValue(GameStats.CurrentScore, false);
			UiBridge.UpdateSequencesCompleteValue(GameStats.TotalCompletedSequences);
			UiBridge.UpdateLevelProgress(GameStats.CurrentPlayerLevel, GameStats.LevelCompletedSequences, GetNumSequencesForNextLevel(GameStats.CurrentPlayerLevel));
		}
	}
	
#endregion Unity Stuff

	/// <summary>
	/// The argument isn't read, so tiles are rerolled purely at random and the current target may
	/// no longer be reachable.
	/// </summary>
	private void RegenerateBoard(bool guaranteeTilesForCurrentSequence)
	{
		List<TileBehaviour> allTilesOnBoard = GetListOfTileBehaviours();
		
		for (int i = 0, n = allTilesOnBoard.Count; i < n; i++)
		{
			TileBehaviour currentTile = allTilesOnBoard[i];
			currentTile.DestroyTileVisibleProxy();

			CreateRandomTileTypeAndValue(currentTile);
		}
	}

	public void StartOrResumeGame()
	{
		TheGameLogic.BoardAcceptingInput = true;
		GameActive = true;
	}
	public void PauseGame()
	{
		TheGameLogic.BoardAcceptingInput = false;
		GameActive = false;
	}
#region Mechanic Delegate Implementations
	protected bool CanTileLinkToTile(TileBehaviour tile1, TileBehaviour tile2)
	{
		// Adjacency and other linking rules are left to GameLogic; this only rejects null tiles.
		if (tile1 == null || tile2 == null)
		{
			return false;
		}

		return true;
	}

	protected void GetTileTypeToUseAfterExplode(TileBehaviour me, int detonationId)
	{
		CreateRandomTileTypeAndValue(me);
	}

	protected void CreateRandomTileTypeAndValue(TileBehaviour me)
	{
		me.SetTileType(GetRandomTileFromTilesToUse());
		// Unity's integer Random.Range leaves out the max, so values run from 0 to 9.
		me.TileExtraDataObj = new MathMatchingTileExtraData(Random.Range(0, MaxNumberToUse));
		

		TileValueDisplayer.UpdateTextLabelForTile(me);
	}
#endregion Mechanic Delegate Implementations

#region GameLogic Delegate Implementations
	private void OnConfigureTilesForStart(List<TileBehaviour> newTiles)
	{
		foreach (TileBehaviour tile in newTiles)
		{
			// Hook every tile to this mechanic so that exploded tiles are refilled with a new
			// random value.
			tile.CustomRestoreTileAfterExplosion = GetTileTypeToUseAfterExplode;
			tile.CanLinkToTileDel = CanTileLinkToTile;

			tile.SetTileType(GetRandomTileFromTilesToUse());
			tile.TileExtraDataObj = new MathMatchingTileExtraData(Random.Range(0, MaxNumberToUse));
			TileValueDisplayer.UpdateTextLabelForTile(tile);
		}
	}
	private void OnTilesInitialSetupComplete(List<TileBehaviour> newTiles)
	{
		// The target is built after the tiles have values, because CreateNewMathSequence reads
		// them.
		MathSequenceInfo = CreateNewMathSequence();
	}

	private void OnTileFlipFlopStarted(TileBehaviour selectedTile, TileBehaviour flipTile)
	{
		//this is just to demo keeping track of flip flop stats between pairs of tiles
		TileFlipFlopStats stats = GameStats.FlipFlopStats.Find(item => ((item.FirstTileType == selectedTile.TileType && item.SecondTileType == flipTile.TileType)
		                                                                || (item.FirstTileType == flipTile.TileType && item.SecondTileType == selectedTile.TileType)));
		if (stats == null)
		{
			stats = new TileFlipFlopStats();
			stats.FirstTileType = selectedTile.TileType;
			stats.SecondTileType = flipTile.TileType;
			GameStats.FlipFlopStats.Add(stats);
		}
		stats.FlipFlopCount++;
		GameStats.FlipFlopsExecuted++;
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
		if (AudioPlayer != null)
		{
			// A count of 1 is the first tile, and OnTilePressed already played the same cue for
			// it.
			if (newDragCount != 1)
			{
				AudioPlayer.PlaySoundByAlias("TileAddedToDrag");
			}
		}

		TileValueDisplayer.UpdateCurrentDisplayForSelection(TheGameLogic.SelectedTilesInDrag, MathSequenceInfo);
	}

	private void OnTilesRemovedFromDragList(List<TileBehaviour> newDragList)
	{
		if (AudioPlayer != null)
		{
			AudioPlayer.PlaySoundByAlias("TileRemovedFromDrag");
		}

		TileValueDisplayer.UpdateCurrentDisplayForSelection(TheGameLogic.SelectedTilesInDrag, MathSequenceInfo);
	}

	private void OnPreDetonationForTile(GameLogic.PreTileDetonationData detData)
	{
		if (AudioPlayer != null)
		{
			// Only the first tile of a simultaneous detonation plays the sound, so it isn't
			// stacked once per tile.
			if (detData.IsSequential || detData.DetonationSequenceId == 0)
			{
				AudioPlayer.PlaySoundByAlias("TileDetonation");
			}
		}

		TileValueDisplayer.RemoveLabelForDetonation(detData.TileDetonating);
	}

	private void OnNotEnoughForTileDetonation(int count)
	{
		if (AudioPlayer != null)
		{
			AudioPlayer.PlaySoundByAlias("TileDetonationFailed");
		}
		Debug.LogWarning("No enough for detonation");
		
		TileValueDisplayer.ResetCurrentDisplayCountToZero(MathSequenceInfo);
	}

	private void OnTileDetonationDeniedByMechanic(GameLogic.TileDetonationDeniedByMechanicArgs args)
	{
		if (AudioPlayer != null)
		{
			AudioPlayer.PlaySoundByAlias("TileDetonationFailed");
		}

		// The tiles are marked as removed from the drag by hand here.
		foreach (TileBehaviour tile in args.TilesInDetonation)
		{
			tile.TileRemovedFromDrag();
		}

		TileValueDisplayer.ResetCurrentDisplayCountToZero(MathSequenceInfo);
	}

	private void OnTileDetonationStart(List<TileBehaviour> detonatingTiles, int detonationId)
	{
		TileChainSummaryInfo info = SharedLogic.GetChainSummaryInfo(detonatingTiles);
		GameStats.NumOrthoLinks += info.NumOrthoLinks;
		GameStats.NumDiagonalLinks += info.NumDiagLinks;
		GameStats.NumTileDetonationsChains++;
		GameStats.NumTilesDestroyedByDetonation += detonatingTiles.Count;

		// Counted for each type within this detonation, but never stored or used afterwards.
		List<TileStats> detTileStats = new List<TileStats>();

		foreach (TileBehaviour tile in detonatingTiles)
		{
			TileStats stats = detTileStats.Find(ts => ts.TileType == tile.TileType);
			if (stats == null)
			{
				stats = new TileStats(tile.TileType);
				detTileStats.Add(stats);
			}

			stats.TileCount++;
		}
		
		foreach (TileBehaviour tile in detonatingTiles)
		{
			TileStats stats = GameStats.TileStats.Find(ts => ts.TileType == tile.TileType);
			if (stats == null)
			{
				stats = new TileStats(tile.TileType);
				GameStats.TileStats.Add(stats);
			}
			
			stats.TileCount++;
		}

		//check our math to see what happened
		if (MathSequenceInfo.TilesCountAndSumExactEqual(detonatingTiles))
		{
			// The flip-flop bonus depends on no swaps since the last match, but
			// MechanicCanFlipFlopTilesImpl always refuses swaps.
			if (GameStats.FlipFlopsSinceLastCompletedSequence == 0)
			{
				GameStats.CurrentScore += SeqScoreNoFlipFlops;
			}
			else
			{
				GameStats.CurrentScore += SeqScoreWithFlipFlops;
			}

			GameStats.TotalCompletedSequences++;
			
			GameStats.LevelCompletedSequences++;
			GameStats.FlipFlopsSinceLastCompletedSequence = 0;

			SequenceTileDisplayer.DestroyCurrentDisplay();

			GenerateNewSequenceOnDetonationComplete = true;
			// Runs the coroutine by name through SendMessage, so renaming
			// CreateSequenceCompletedLabel stops the praise label without any error.
			SendMessage("CreateSequenceCompletedLabel");

			int numForLevelComplete = GetNumSequencesForNextLevel(GameStats.CurrentPlayerLevel);
			// For example, at level 0 the third match takes the player to level 1 and the level
			// count goes back to 0.
			if (GameStats.LevelCompletedSequences >= numForLevelComplete)
			{
				GameStats.CurrentPlayerLevel++;
				GameStats.LevelCompletedSequences = 0;
			}

			if (UiBridge != null)
			{
				UiBridge.UpdateScoreValue(GameStats.CurrentScore, true);
				UiBridge.UpdateLevelProgress(GameStats.CurrentPlayerLevel, GameStats.LevelCompletedSequences, GetNumSequencesForNextLevel(GameStats.CurrentPlayerLevel));
			}
			
		}
		else
		{
			Debug.Log("no match");
			TileValueDisplayer.ResetCurrentDisplayCountToZero(MathSequenceInfo);
		}


	}

	private IEnumerator CreateSequenceCompletedLabel()
	{
		// The half-second delay lets the detonation start before the praise appears.
		yield return new WaitForSeconds(0.5f);

		UILabel newLabel = FloatingTextFactory.CreateNewFloatingText();

		newLabel.text = "Great Job!";
			
		float moveAndFadeTime = 2.25f;
		newLabel.transform.localPositionTo(moveAndFadeTime, Vector3.up * 150f, true);

		Transform t = newLabel.transform;
		// The scale goes from half size to full and then down to zero across 0.5 s, while the move
		// and fade take 2.25 s.
		Vector3[] pathy = new Vector3[]{t.localScale * 0.5f, t.localScale, Vector3.zero};
		Tween tc = new Tween(t, 0.5f, new TweenConfig().scalePath(new GoSpline(pathy), true));
		Go.addTween(tc);
		tc.play();

		TweenAlpha.Begin(newLabel.gameObject, moveAndFadeTime, 0);
			
		// Destroyed a second after the fade ends, so the tweens finish before the object is gone.
		Destroy(newLabel.gameObject, moveAndFadeTime + 1.0f);

		if (AudioPlayer != null)
		{
			AudioPlayer.PlaySoundByAlias("SequenceMatchSuccess");
		}

		yield break;
	}


	private void OnTileDetonationComplete(int detonationId)
	{
	}

	private void OnBoardRestoredAfterDetonation(int detonationId)
	{
		if (GenerateNewSequenceOnDetonationComplete)
		{
			GenerateNewSequenceOnDetonationComplete = false;
			MathSequenceInfo = CreateNewMathSequence();
		}
	}

	private bool MechanicCanTileJoinDragImpl(TileBehaviour potentialNewTile, GameLogic logic, List<TileBehaviour> currentDragTilesNeverChange)
	{
		// The drag stops growing at the target's tile count, so a drag can never be longer than
		// the number of tiles needed.
		if (currentDragTilesNeverChange.Count >= MathSequenceInfo.SequenceSize())
		{
			return false;
		}

		return true;
	}
	private Color MechanicGetLineColorImpl(GameLogic logic)
	{
		//GetLineColorImpl is called by the GameLogic.GetLineColor()
		//GetLineColor is called during a drag sequence to decide what color the line(non debug) between 2 tiles should have
		//the question posed by this funciton to the mechanic is "this could be interpreted as 'what color should the line be?'"
		//but its actually "what is the mechanic doing or what kind of chain is forming?"
		//we can use this to inform the player they are doing well (this is the chain forming that the mechanic likes)
		//or this is a forbidden chain (the mechanic has a problem with chains like this forming)
		//or its a neutral color or nothing at all because the mechanic doesn't care about those drag formations
		//in the case of this mechanic the color has nothing to do with the tile types
		//but it is a pretty good indication to the player if what they are doing is disallowed by the mechanic (won't detonate)
		if (MathSequenceInfo.TilesCountAndSumExactEqual(logic.SelectedTilesInDrag))
		{
			return logic.GoodLineColor;
		}
		return logic.BadLineColor;
	}

	private bool MechanicCanDetonateTilesForDragImpl(GameLogic logic, List<TileBehaviour> currentDragTilesNeverChange, ref string denyReason)
	{
		//MechanicCanDetonateTiles is called by the GameLogic.CanDetonateTilesForDrag()
		//CanDetonateTilesForDrag is only called while dragging right before the tiles in the chain forming stage would otherwise detonate (assuming the chain is legal)
		//the question posed by this funciton to the mechanic is "are these the right tiles for the kind of detonation you would allow".
		//more precisely the responsibility of the mechanic can be thought of as 
		//"if GameLogic tells the mechanic that if these tiles are detonated can you handle that?" 
		//or "hey mechanic if these tiles were destroyed will that be a problem for you? If so they can't detonate".
		//(essentially its asking this question of the mechanic: if these tiles were destroyed in a detonation sequence
		//would it bother you (what kind of state would that leave the board in)? and would you need to do something with the state of the board after receiving the detonation sequence?)
		//(or would you want to do something about it so that the stuff about to be detonated never explodes (by returning false))
		//it is a really good indication to the player if what they are doing is disallowed by the mechanic
		if (!MathSequenceInfo.TilesCountAndSumExactEqual(currentDragTilesNeverChange))
		{
			denyReason = "TILES_NOT_MATCHED";
			return false;
		}

		return true;
	}

	private bool MechanicCanFlipFlopTilesImpl(TileBehaviour tile1, TileBehaviour tile2, GameLogic logic)
	{
		//MechanicCanFlipFlopTiles is called by GameLogic.CanFlipFlop when we are dragging from one tile to another and the type of the tile
		//the mouse is over is different from the type of the last tile added to the drag sequence
		//the question posed by this function to the mechanic is "are you okay with tile 1 and tile 2 being swapped"?
		//mechanics can potentially construct complex reasons why 'no' (false return) is the correct answer
		//but in this mechanic tiles are never swapped
		return false;
	}

	
	private bool MechanicCanSelectTileImpl(TileBehaviour tile)
    {
		return true;
	}
#endregion GameLogic Delegate Implementations

	private ETileType GetRandomTileFromTilesToUse()
	{
		// The integer overload leaves out the max, so every index in TilesToUse is valid.
		return TilesToUse[Random.Range(0, TilesToUse.Count)];
	}

	private void SetInitialGameValuesForAwake()
	{
		GameActive = false;
		// The target never needs fewer than 2 tiles, which lines up with this minimum.
		TheGameLogic.MinLinksForDetonation = 2;
		GameStats = new SequenceMatchingStats();
	}

	/// <summary>
	/// Matches needed to leave a level: for example, 3 below level 5, 8 from level 10 to 19, and 20
	/// from level 40 on.
	/// </summary>
	protected int GetNumSequencesForNextLevel(int currentLevel)
	{
		if (currentLevel < 5)
		{
			return 3;
		}
		else if (currentLevel < 10)
		{
			return 5;
		}
		else if (currentLevel < 20)
		{
			return 8;
		}
		else if (currentLevel < 30)
		{
			return 10;
		}
		else if (currentLevel < 40)
		{
			return 15;
		}
		else if (currentLevel < 60)
		{
			return 20;
		}
		else 
		{
			return 20;
		}


	}

#region Update Helpers
	private List<TileBehaviour> GetListOfTileBehaviours()
	{
		// This scans the whole scene on every call, so it picks up every TileBehaviour, including
		// any that aren't on this board.
		TileBehaviour[] tileBehaviours = FindObjectsOfType(typeof(TileBehaviour)) as TileBehaviour[];
		List<TileBehaviour> listOfTileBehaviours = tileBehaviours.ToList();
		return listOfTileBehaviours;
	}
	private List<TileStats> FindTileTypesActive()
	{
		TileBehaviour[] tileBehaviours = FindObjectsOfType(typeof(TileBehaviour)) as TileBehaviour[];
		List<TileBehaviour> listOfTileBehaviours = tileBehaviours.ToList();

		List<TileStats> tilestats = new List<TileStats>();
		
		foreach (TileBehaviour tile in listOfTileBehaviours)
		{
			TileStats s = tilestats.Find(item => item.TileType == tile.TileType);
			if (s == null)
			{
				s = new TileStats(tile.TileType);
				tilestats.Add(s);
			}
			s.TileCount++;
		}

		return tilestats;

	}
	

	protected MathSequenceHolder CreateNewMathSequence()
	{
		MathSequenceHolder newholder = new MathSequenceHolder();

		if (RandomizeTileCountForValue)
		{
			// Integer Random.Range leaves out the max, so the +1 makes NumTilesToMakeValue a
			// possible count.
			newholder.NumberTilesToConstructValue = Random.Range(2, NumTilesToMakeValue+1);
		}
		else
		{
			newholder.NumberTilesToConstructValue = NumTilesToMakeValue;
		}

		List<TileBehaviour> listOfTileBehaviours = GetListOfTileBehaviours();
		int val = 0;
		for (int i = 0; i < newholder.NumberTilesToConstructValue; i++)
		{
			// Removing each picked tile stops it from being used twice, so the target can always
			// be reached with that many distinct tiles on the board. If there are fewer tiles than
			// NumberTilesToConstructValue, this throws.
			TileBehaviour tile = listOfTileBehaviours[Random.Range(0, listOfTileBehaviours.Count)];
			listOfTileBehaviours.Remove(tile);

			MathMatchingTileExtraData maxdata = (MathMatchingTileExtraData)tile.TileExtraDataObj;

			int tilevalue = maxdata.TileValue;
			newholder.ValuesUsedToBuild.Add(tilevalue);
			newholder.TilesUsedToBuild.Add(tile);
			newholder.HackOperationsString.Add("+");
			val += tilevalue;
		}

		newholder.ValueToBuild = val;

		TileValueDisplayer.SetupForNewSequence(newholder);

		return newholder;
	}
#endregion Update Helpers
}
