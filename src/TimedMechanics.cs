/*
 * Runs a timed board mode: a countdown from StartTime that stops at zero, a score per detonated
 * tile, and a limited stock of flip flops. Awake subscribes to GameLogic and board events; flip
 * flops are allowed only while stock remains, and one is spent each time GameLogic reports a flip
 * flop started. One is earned back per TilesToDestroyToEarnNewFlipFlop tiles destroyed, and an
 * earn at MaxFlipFlops becomes bonus score. Tile types come at random from TilesToUse at board
 * setup and after each explosion.
 */
using UnityEngine;
using System.Collections.Generic;
		
public class TimedMechanics : CoreMonoBehaviour 
{
	GameLogic TheGameLogic;
	public GameBoardCubeVisualizer BoardTileCreator;
	
	public int StartFlipFlops;
	public int MaxFlipFlops;
	public int TilesToDestroyToEarnNewFlipFlop;
	
	public int NextFlipFlopTilesDestroyed
	{
		get;
		set;
	}
	
	public int FlipFlopsRemaining
	{
		get;
		set;
	}
	
	public float StartTime = 60.0f;
	float Score = 0.0f;

	public float CurrentTime
	{
		get;
		set;
	}
	
	public List<ETileType> TilesToUse;
	
	/// <summary>
	/// Length of one board step; a diagonal step counts √2 times this.
	/// </summary>
	float distPerUnit = 10.0f;
	
	public int ScorePerTile = 10;
	public int ScoreForFlipFlopsEarnedAboveMax = 100;
	
	protected override void Awake() 
	{
		base.Awake();
		
		// GameLogic must be on the same GameObject and BoardTileCreator must be assigned, or the
		// subscriptions below throw.
		TheGameLogic = GetComponent<GameLogic>();
		
		TheGameLogic.NotifyTileDetonation += OnTileDetonation;
		TheGameLogic.MechanicCanFlipFlopTiles += MechanicCanFlipFlopTilesImpl;
		TheGameLogic.NotifyTileFlipFlopStarted += OnTileFlipFlopComplete;
		BoardTileCreator.CustomConfigureTilesForStart += OnConfigureTilesForStart;
	}
	
	protected override void Start() 
	{
		base.Start();
		
		FlipFlopsRemaining = StartFlipFlops;
		CurrentTime = StartTime;
	}
	
	void OnGUI()
	{
		GUILayout.BeginHorizontal();
		GUILayout.Label("Flip Flops Remaining:" + FlipFlopsRemaining + "/" + MaxFlipFlops);
		GUILayout.Label("To Next Flip Flop:" + NextFlipFlopTilesDestroyed + "/" + TilesToDestroyToEarnNewFlipFlop);
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Label("Time:" + CurrentTime.ToString("0.00"));
		GUILayout.Label("Score:" + Score);
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		GUILayout.Label("Current Link Dist:" + GetLinkDistance(TheGameLogic.SelectedTilesInDrag).ToString("0.00"));
		GUILayout.Label("Total Link Dist:" + TotalLinkDistExploded.ToString("0.00"));
		GUILayout.EndHorizontal();
	}
	
	public float TotalLinkDistExploded
	{
		get;
		set;
	}
	
	/// <summary>
	/// Consecutive pairs add 10 when orthogonally adjacent or about 14.14 when diagonal; any wider
	/// gap adds nothing, and fewer than two tiles give 0.
	/// </summary>
	float GetLinkDistance(List<TileBehaviour> currentLinks)
	{
		float distance = 0.0f;
		
		for(int i = 1; i < currentLinks.Count; i++)
		{
			TileBehaviour prevTile = currentLinks[i - 1];
			TileBehaviour curTile = currentLinks[i];
			
			int diffX = Mathf.Abs(curTile.BoardPosX - prevTile.BoardPosX);
			int diffY = Mathf.Abs(curTile.BoardPosY - prevTile.BoardPosY);
	
			int diffSum = diffX + diffY;
		
			if(diffX == 1 && diffY == 1)
			{
				distance += distPerUnit * Mathf.Sqrt(2.0f);
			}
			else if(diffSum == 1)
			{
				distance += distPerUnit;
			}
		}
		
		return distance;
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		float delta = Time.deltaTime;
		CurrentTime -= delta;
		
		if(CurrentTime < 0.0f)
		{
			CurrentTime = 0.0f;
		}
	}
	
	ETileType GetRandomTileFromTilesToUse()
	{
		// The integer Range excludes its upper bound, and an empty TilesToUse makes the index
		// throw.
		int randIndex = Random.Range(0, TilesToUse.Count);
		return TilesToUse[randIndex];
	}
	
	protected void GetTileTypeToUseAfterExplode(TileBehaviour me, int detonationId)
	{
		me.SetTileType(GetRandomTileFromTilesToUse());
	}
	
	void OnConfigureTilesForStart(List<TileBehaviour> newTiles)
	{
		Debug.Log("woot");
		foreach(TileBehaviour tile in newTiles)
		{
			// Tiles restored after an explosion also draw from TilesToUse.
			tile.CustomRestoreTileAfterExplosion = GetTileTypeToUseAfterExplode;
			
			tile.SetTileType(GetRandomTileFromTilesToUse());
		}
	}
	
	public bool MechanicCanFlipFlopTilesImpl (
		TileBehaviour tile1, 
		TileBehaviour tile2, 
		GameLogic logic) 
	{
		if(FlipFlopsRemaining > 0)
		{
			return true;
		}
		
		return false;
	}
	
	void OnTileFlipFlopComplete(TileBehaviour selectedTile,TileBehaviour flipTile)
	{
		FlipFlopsRemaining--;
	}

	void OnTileDetonation(List<TileBehaviour> detonatingTiles, int detonationId)
	{
		ScoreDetonation(detonatingTiles);
		
		int amtDestroyed = detonatingTiles.Count;
		
		NextFlipFlopTilesDestroyed += amtDestroyed;

		// Several flip flops can be earned at once: at 5 per earn, 12 destroyed earns two and
		// carries 2; the positive check stops an endless loop at 0.
		while(NextFlipFlopTilesDestroyed >= TilesToDestroyToEarnNewFlipFlop
			&& TilesToDestroyToEarnNewFlipFlop > 0)
		{
			if(FlipFlopsRemaining < MaxFlipFlops)
			{
				FlipFlopsRemaining++;
			}
			else
			{
				ScoreMaxedOutEarnedFlipFlop();
			}
			
			NextFlipFlopTilesDestroyed -= TilesToDestroyToEarnNewFlipFlop;
		}
		
		// Link distance follows the order of the detonation list.
		TotalLinkDistExploded += GetLinkDistance(detonatingTiles);
	}
	
	void ScoreDetonation(List<TileBehaviour> detonatingTiles)
	{
		Score += detonatingTiles.Count * ScorePerTile;
	}
	
	void ScoreMaxedOutEarnedFlipFlop()
	{
		Score += ScoreForFlipFlopsEarnedAboveMax;
	}
}
