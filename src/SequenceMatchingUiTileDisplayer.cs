/*
 * Builds a row of 3D tile models showing the tiles a sequence needs, spaced across the main
 * camera's viewport and joined by lines drawn through GR. SetupForNewSequence tears down the
 * previous row and rebuilds it in one of three layouts: one model per tile type with a count
 * label, one model per entry of the sequence's type order, or one model per tile grouped by type.
 * During a drag, UpdateCurrentDisplayForSelectionMatchesTilesButNotOrder refreshes the count
 * labels, pops the row on a match and, in the ordered layout, flies a copy of each newly dragged
 * tile to its slot. CurrentDisplay holds every model, label and tween the row owns, and
 * DestroyCurrentDisplay releases them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SequenceMatchingUiTileDisplayer : CoreMonoBehaviour
{
	/// <summary>
	/// One slot of the row: its model, an optional count label, the number that label counts up to,
	/// and the pop tweens, kept so they can be rewound or destroyed.
	/// </summary>
	[Serializable]
	public class TileAndLabelHolder
	{
		public ETileType TileType;
		public GameObject TileParentGO;
		public Tween TileVisualScaleTween { get; set; }
		
		public UILabel TileLabelCount;
		public int NumberToRepresent;
		public Tween TileLabelCountScaleTween { get; set; }
		
		public TileAndLabelHolder(ETileType newTileType, GameObject newTileParentGO, UILabel newTileLabelCount, int newNumberToRepresent)
		{
			TileType = newTileType;
			TileParentGO = newTileParentGO;
			TileVisualScaleTween = null;
			TileLabelCount = newTileLabelCount;
			NumberToRepresent = newNumberToRepresent;
			TileLabelCountScaleTween = null;
		}
		
		/// <summary>
		/// Does nothing when the slot has no label; otherwise it replays a still-valid pop from the
		/// start, or drops an invalid one and builds a new half-second scale path.
		/// </summary>
		public void DoTileLabelCountScalePop()
		{
			if(TileLabelCount != null)
			{
				if(TileLabelCountScaleTween != null)
				{
					if(!TileLabelCountScaleTween.isValid())
					{
						TileLabelCountScaleTween.destroy();
						TileLabelCountScaleTween = null;
					}
					else
					{
						TileLabelCountScaleTween.goToAndPlay(0.0f);
					}
				}
				
				// Reached on the first pop or after an invalid tween was cleared just above.
				if(TileLabelCountScaleTween == null)
				{
					Transform tileLabelTransform = TileLabelCount.transform;

					Vector3[] cPath = {tileLabelTransform.localScale * 0.5f, 
						tileLabelTransform.localScale, 
						Vector3.zero};
					
					Tween scalePath = new Tween(tileLabelTransform, 0.5f, new TweenConfig()
					                            .scalePath(new GoSpline(cPath), true));

					Go.addTween(scalePath);
					scalePath.play();
	
					TileLabelCountScaleTween = scalePath;
				}
			}	
		}
	}
	
	public Camera MainCamera;
	public Camera UICamera;
	public GameObject TileSequenceRowGO;
	
	public FloatingTextFactoryNGUI TileCountLabelFactory;
	public TestLinkDrawer GR;

	public ETileDisplayMethod TileDisplayMethod;
	
	/// <summary>
	/// Sizes taken from the first tile model built and reused for every later row.
	/// </summary>
	protected Vector3 OriginalSizeOfTile;
	protected Vector3 NormalSizeOfTile;	
	protected Vector3 EnlargedSizeOfTile;
	/// <summary>
	/// Set once the sizes above are cached and not cleared anywhere in this class.
	/// </summary>
	protected bool SetStuff;
	
	/// <summary>
	/// Z given to every row model and every flying copy.
	/// </summary>
	protected float DisplayLayerZ_TileSequenceCombinations = -100.0f;
	/// <summary>
	/// NormalTileMultOfOriginal and EnlargedTileMultOfOriginal scale the prefab size for the
	/// resting and highlighted states.
	/// </summary>
	public float NormalTileMultOfOriginal = 0.6f;
	public float EnlargedTileMultOfOriginal = 0.7f;
	public float TileFlyTime = 0.45f;
	public float TileFlySizeMult = 0.7f;
	
	public float linewidth = 4.0f;
	
	protected List<TileAndLabelHolder> CurrentDisplay = new List<TileAndLabelHolder>();
	
	public enum ETileDisplayMethod
	{
		ShowCompressedWithCounts,
		ShowExpandedOrderedNoCounts,
		ShowExpandedUnorderedNoCounts,
	}
	
	protected override void Awake() 
	{
		base.Awake();
		
		if(MainCamera == null)
		{
			Debug.LogError("No MainCamera Set");
		}
		
		if(UICamera == null)
		{
			Debug.LogError("No UICamera Set");
		}
		
		if(TileSequenceRowGO == null)
		{
			Debug.LogError("No TileSequenceRowGO");
		}
		
		if(TileCountLabelFactory == null)
		{
			Debug.LogError("No TileCountLabelFactory");
		}
		
		if(GR == null)
		{
			Debug.LogError("No GR");
		}
	}
	
	/// <summary>
	/// Counts slots: one per tile type in the compressed layout, one per tile in the expanded ones;
	/// two red and three blue give 2 or 5.
	/// </summary>
	int GetNumTilesToDisplayForDisplayMethod(SequenceMatchingMechanics.SequenceHolder sequenceHolder, ETileDisplayMethod displayMethod)
	{
		int numToDisplay = 0;
		
		if(displayMethod == ETileDisplayMethod.ShowCompressedWithCounts)
		{
			numToDisplay = sequenceHolder.TilesInSequence.Count;
		}
		else if(displayMethod == ETileDisplayMethod.ShowExpandedOrderedNoCounts || displayMethod == ETileDisplayMethod.ShowExpandedUnorderedNoCounts)
		{
			foreach(SequenceMatchingMechanics.TileStats tileStats in sequenceHolder.TilesInSequence)
			{
				numToDisplay += tileStats.TileCount;
			}
		}
		else
		{
			Debug.LogError("Unsupported display method:" + displayMethod + " defaulting to ShowCompressedWithCounts");
			numToDisplay = sequenceHolder.TilesInSequence.Count;
		}	
		
		return numToDisplay;
	}
	
	/// <summary>
	/// NormalSizeOfTile and EnlargedSizeOfTile are products of the first model's scale; the ordered
	/// layout later sets slots to them when it grows or resets them.
	/// </summary>
	void HackCacheTilePatternScaleStuff(GameObject tileObj)
	{
		if(!SetStuff)
		{
			OriginalSizeOfTile = tileObj.transform.localScale;
			NormalSizeOfTile = tileObj.transform.localScale * NormalTileMultOfOriginal;
			EnlargedSizeOfTile = tileObj.transform.localScale * EnlargedTileMultOfOriginal;
			SetStuff = true;
		}
	}
	
	/// <summary>
	/// Every layout places models the same way: start at the row anchor, take the fixed Z and the
	/// normal scale, then replace the viewport x with an even spacing.
	/// </summary>
	public void SetupForNewSequence(SequenceMatchingMechanics.SequenceHolder sequenceholder)
	{
		DestroyCurrentDisplay();
		
		int totalTilesToShow = GetNumTilesToDisplayForDisplayMethod(sequenceholder, TileDisplayMethod);
		int positionIter = 0;
		
		// Splitting the width into count plus one parts leaves equal margins; with 3 tiles, step
		// is 0.25 and the tiles sit at x 0.25, 0.5 and 0.75.
		int numSplitsInLine = totalTilesToShow + 1;
		float step = 1.0f / numSplitsInLine;
		
		if(TileDisplayMethod == ETileDisplayMethod.ShowCompressedWithCounts)
		{
			foreach(SequenceMatchingMechanics.TileStats tileStats in sequenceholder.TilesInSequence)
			{
				GameObject tilePattern = 
					TheTileVisualPrefabFactory.Instance.CreateTileModelForTileTypeForUiDisplay(tileStats.TileType, true);
				
				HackCacheTilePatternScaleStuff(tilePattern);
				
				tilePattern.transform.position = TileSequenceRowGO.transform.position;
				tilePattern.transform.SetPositionZ(DisplayLayerZ_TileSequenceCombinations);
				tilePattern.transform.localScale = tilePattern.transform.localScale * NormalTileMultOfOriginal;
				
				
				// The round trip through viewport space keeps the anchor's y while setting x, and
				// z is then restored from the model.
				Vector3 viewPos = MainCamera.WorldToViewportPoint(tilePattern.transform.position);
				viewPos.x = step + (positionIter * step);
				Vector3 newPos = MainCamera.ViewportToWorldPoint(viewPos);
				newPos.z = tilePattern.transform.position.z;
				tilePattern.transform.position = newPos;
				
				UILabel tileLabel = TileCountLabelFactory.CreateNewFloatingText();
				// Each label starts at 0 of the type's required count.
				tileLabel.text = string.Format("{0}/{1}", 0, tileStats.TileCount);
				
				TileAndLabelHolder newTileHolder = new TileAndLabelHolder(tileStats.TileType, 
																		  tilePattern, 
																		  tileLabel, 
																		  tileStats.TileCount);

				CurrentDisplay.Add(newTileHolder);
				
				// Must follow placement, because the label is positioned from the model's renderer
				// bounds.
				UpdateLabelPositionForTilePosition(newTileHolder);
				
				positionIter++;
			}
		}
		else if(TileDisplayMethod == ETileDisplayMethod.ShowExpandedOrderedNoCounts)
		{
			// One unlabelled slot per entry of TileTypeOrder, each representing one tile.
			foreach(ETileType tileType in sequenceholder.TileTypeOrder)
			{
				GameObject tilePattern = 
					TheTileVisualPrefabFactory.Instance.CreateTileModelForTileTypeForUiDisplay(tileType, true);
				
				HackCacheTilePatternScaleStuff(tilePattern);
				
				tilePattern.transform.position = TileSequenceRowGO.transform.position;
				tilePattern.transform.SetPositionZ(DisplayLayerZ_TileSequenceCombinations);
				tilePattern.transform.localScale = tilePattern.transform.localScale * NormalTileMultOfOriginal;
				
				Vector3 viewPos = MainCamera.WorldToViewportPoint(tilePattern.transform.position);
				viewPos.x = step + (positionIter * step);
				Vector3 newPos = MainCamera.ViewportToWorldPoint(viewPos);
				newPos.z = tilePattern.transform.position.z;
				tilePattern.transform.position = newPos;
				
				TileAndLabelHolder newTileHolder = new TileAndLabelHolder(tileType, 
				                                                          tilePattern, 
				                                                          null, 
				                                                          1);
				
				CurrentDisplay.Add(newTileHolder);
				
				positionIter++;
			}
		}
		else if(TileDisplayMethod == ETileDisplayMethod.ShowExpandedUnorderedNoCounts)
		{
			// Repeats each type TileCount times, so slots are grouped by type rather than in
			// sequence order.
			foreach(SequenceMatchingMechanics.TileStats tileStats in sequenceholder.TilesInSequence)
			{
				for(int i = 0; i < tileStats.TileCount; i++)
				{
					GameObject tilePattern = 
						TheTileVisualPrefabFactory.Instance.CreateTileModelForTileTypeForUiDisplay(tileStats.TileType, true);
					
					HackCacheTilePatternScaleStuff(tilePattern);
					
					tilePattern.transform.position = TileSequenceRowGO.transform.position;
					tilePattern.transform.SetPositionZ(DisplayLayerZ_TileSequenceCombinations);
					tilePattern.transform.localScale = tilePattern.transform.localScale * NormalTileMultOfOriginal;
					
					Vector3 viewPos = MainCamera.WorldToViewportPoint(tilePattern.transform.position);
					viewPos.x = step + (positionIter * step);
					Vector3 newPos = MainCamera.ViewportToWorldPoint(viewPos);
					newPos.z = tilePattern.transform.position.z;
					tilePattern.transform.position = newPos;

					TileAndLabelHolder newTileHolder = new TileAndLabelHolder(tileStats.TileType, 
					                                                          tilePattern, 
					                                                          null, 
					                                                          1);
					
					CurrentDisplay.Add(newTileHolder);
					positionIter++;
				}
			}
		}
		
		GR.SetLineColor(Color.red);
		
		DrawLinesForCurrentTilesDisplay();
	}
	
	/// <summary>
	/// An empty drag list sends the fly animation into its shrink branch, which returns every
	/// ordered slot to normal size.
	/// </summary>
	public void ResetCurrentDisplayCountToZero()
	{
		foreach(TileAndLabelHolder holder in CurrentDisplay)
		{
			if(holder.TileLabelCount != null)
			{
				holder.TileLabelCount.text = string.Format("0/{0}", holder.NumberToRepresent);
				holder.TileLabelCount.color = Color.white; 
			}
		}
		
		StartOrderedTileFlyAnimForNewTiles(new List<TileBehaviour>());
		LastOrderedTileFlyDragCount = 0;
	}

	public void UpdateCurrentDisplayForSelectionMatches(
		List<TileBehaviour> currentDragSelection, 
		SequenceMatchingMechanics mechanic,
		SequenceMatchingMechanics.SequenceHolder sequence)
	{
	}
	
	/// <summary>
	/// Builds one entry per type, in order of first appearance, and increments its TileCount once
	/// per tile of that type; an empty input gives an empty list.
	/// </summary>
	List<SequenceMatchingMechanics.TileStats> GetTileTypesAndCountsSummary(List<TileBehaviour> tilesToSummarize)
	{
		List<SequenceMatchingMechanics.TileStats> tileSummary = new List<SequenceMatchingMechanics.TileStats>();
		
		foreach(TileBehaviour tile in tilesToSummarize)
		{
			SequenceMatchingMechanics.TileStats tileStat = 
				tileSummary.Find(ts => ts.TileType == tile.TileType);
		
			if(tileStat == null)
			{
				tileStat = new SequenceMatchingMechanics.TileStats(tile.TileType);
				
				tileSummary.Add(tileStat);
			}
			
			tileStat.TileCount++;
		}
		
		return tileSummary;
	}
	
	/// <summary>
	/// Drag length seen on the previous fly-animation call, so that only tiles added since then are
	/// animated.
	/// </summary>
	public int LastOrderedTileFlyDragCount
	{
		get;
		set;
	}
	
	/// <summary>
	/// Only the ordered layout animates: a longer drag flies copies for the new positions, while an
	/// equal or shorter drag resets slots that no longer match.
	/// </summary>
	void StartOrderedTileFlyAnimForNewTiles(List<TileBehaviour> currentDragList)
	{
		if(TileDisplayMethod != ETileDisplayMethod.ShowExpandedOrderedNoCounts)
		{
			return;
		}
		
		if(currentDragList.Count > LastOrderedTileFlyDragCount)
		{
			// Max with 0 guards against a negative stored count.
			int startIter = Mathf.Max(LastOrderedTileFlyDragCount, 0);
			
			for(int i = startIter; i < currentDragList.Count; i++)
			{
				TileBehaviour newTile = currentDragList[i];
		
				// Drag index i maps to slot i; tiles beyond the row or of the wrong type get no
				// flight.
				if(i < CurrentDisplay.Count)
				{
					TileAndLabelHolder currentTileDisplay = CurrentDisplay[i];
		
					if(currentTileDisplay.TileType == newTile.TileType)
					{
						StartOrderedTileTween(newTile, currentTileDisplay.TileParentGO.transform.position);
						// The slot is enlarged at once, not when the flight lands.
						currentTileDisplay.TileParentGO.transform.localScale = EnlargedSizeOfTile;
					}
				}
			}
		}
		else
		{
			// Slots past the end of the drag, or whose type differs at the same index, go back to
			// normal size; matching slots keep their scale.
			for(int i = 0; i < CurrentDisplay.Count; i++)
			{
				TileAndLabelHolder currentTileDisplay = CurrentDisplay[i];
				bool resetScale = false;
				
				if(i < currentDragList.Count)
				{
					TileBehaviour tile = currentDragList[i];
					
					if(currentTileDisplay.TileType != tile.TileType)
					{
						resetScale = true;
					}
				}
				else
				{
					resetScale = true;
				}
				
				if(resetScale)
				{
					currentTileDisplay.TileParentGO.transform.localScale = NormalSizeOfTile;
				}
			}
		}
		
		LastOrderedTileFlyDragCount = currentDragList.Count;
	}
	
	/// <summary>
	/// Spawns a throwaway model at the dragged tile, then scales and moves it to the destination
	/// over TileFlyTime, destroying it when the flow ends.
	/// </summary>
	public void StartOrderedTileTween(TileBehaviour startTile, Vector3 destination)
	{
		Vector3 startPos = startTile.transform.position; 
		Vector3 endPos = destination;
		
		startPos.z = DisplayLayerZ_TileSequenceCombinations;
		endPos.z = DisplayLayerZ_TileSequenceCombinations;
		
		GameObject newObj = 
			TheTileVisualPrefabFactory.Instance.CreateTileModelForTileTypeForUiDisplay(startTile.TileType, true);
		
		newObj.transform.position = startPos;
		
		float moveTime = TileFlyTime;
		
		Transform tileTransform = newObj.transform;
		
		// As relative offsets with defaults 0.7 and 0.6, a scale of 1 goes 1, 1.7, then 0.6,
		// landing at the resting slot size.
		Vector3[] path = {Vector3.zero, 
			tileTransform.localScale * TileFlySizeMult, 
			-(tileTransform.localScale * (1.0f - NormalTileMultOfOriginal))};
		
		Tween scale = new Tween(tileTransform, moveTime, new TweenConfig()
		                        .scalePath(new GoSpline(path), true));
		
		Tween pos = new Tween(tileTransform, moveTime, new TweenConfig()
		                      .position(endPos));
		
		// Both tweens start at time zero, so they run together.
		TweenFlow flow = new TweenFlow()
			.insert(0.0f, scale)
			.insert(0.0f, pos);
		
		flow.setOnCompleteHandler((t) =>
		                          {
			Destroy(newObj);
		});
		
		Go.addTween(flow);
		flow.play();
	}
	
	/// <summary>
	/// Does nothing while the row is empty; otherwise it writes current/required per slot, and on a
	/// match turns labels green and pops labels and models, while without a match labels go white.
	/// </summary>
	public void UpdateCurrentDisplayForSelectionMatchesTilesButNotOrder(
		List<TileBehaviour> currentDragSelection, 
		bool match)
	{
		if(CurrentDisplay.Count > 0)
		{
			// Runs first and records the drag length for the next call.
			StartOrderedTileFlyAnimForNewTiles(currentDragSelection);
		
			List<SequenceMatchingMechanics.TileStats> summary = 
				GetTileTypesAndCountsSummary(currentDragSelection);
			
			foreach(TileAndLabelHolder talh in CurrentDisplay)
			{
				SequenceMatchingMechanics.TileStats stat =  summary.Find(ts => ts.TileType == talh.TileType);
	
				// Types missing from the selection count as 0.
				int curCount = 0;
				
				if(stat != null)
				{
					curCount = stat.TileCount;
				}
				
				if(talh.TileLabelCount != null)
				{
					talh.TileLabelCount.text = string.Format("{0}/{1}", curCount, talh.NumberToRepresent);
				}
				
				if(match)
				{
					if(talh.TileLabelCount != null)
					{
						talh.TileLabelCount.color = Color.green;
						talh.DoTileLabelCountScalePop();
					}
					
					// Same rewind-or-rebuild rule as the label pop.
					if(talh.TileVisualScaleTween != null)
					{
						if(!talh.TileVisualScaleTween.isValid())
						{
							talh.TileVisualScaleTween.destroy();
							talh.TileVisualScaleTween = null;
						}
						else
						{
							talh.TileVisualScaleTween.goToAndPlay(0.0f);
						}
					}
					
					if(talh.TileVisualScaleTween == null)
					{
						Transform tileTransform = talh.TileParentGO.transform;
						
						Vector3[] path = {tileTransform.localScale * 0.5f, 
							tileTransform.localScale, 
							Vector3.zero};
						
						Tween scalePath = new Tween(tileTransform, 0.5f, new TweenConfig()
							.scalePath(new GoSpline(path), true));
						
						Go.addTween(scalePath);
						scalePath.play();
						
						talh.TileVisualScaleTween = scalePath;
					}
				}
				else
				{
					if(talh.TileLabelCount != null)
					{
						talh.TileLabelCount.color = Color.white; 
					}
				}
			}
			
			DrawLinesForCurrentTilesDisplay();
		}
	}
	
	/// <summary>
	/// Clears the lines, then adds one segment per neighbouring pair, so n slots give n−1 lines and
	/// an empty or single-slot row only clears.
	/// </summary>
	void DrawLinesForCurrentTilesDisplay()
	{
		GR.ClearLines();
		
		for(int i = 0; i < CurrentDisplay.Count; i++)
		{
			if(i < CurrentDisplay.Count - 1)
			{
				GR.AddLineForceNormal(CurrentDisplay[i].TileParentGO.transform.position,
				                      CurrentDisplay[i + 1].TileParentGO.transform.position,
				                      linewidth,
				                      Vector3.back);
			}
		}
	}
	
	/// <summary>
	/// Destroys each slot's tweens, model and label object, empties the list and resets the drag
	/// count, so the closing redraw only clears GR.
	/// </summary>
	public void DestroyCurrentDisplay()
	{
		for(int i = 0; i < CurrentDisplay.Count; i++)
		{
			TileAndLabelHolder talh = CurrentDisplay[i];
			
			if(talh.TileLabelCountScaleTween != null)
			{
				talh.TileLabelCountScaleTween.destroy();
			}
			
			talh.TileLabelCountScaleTween = null;
			
			if(talh.TileVisualScaleTween != null)
			{
				talh.TileVisualScaleTween.destroy();
			}
			
			talh.TileVisualScaleTween = null;
			
			Destroy(talh.TileParentGO);
			
			if(talh.TileLabelCount != null)
			{
				Destroy(talh.TileLabelCount.gameObject);
			}
		}
		
		CurrentDisplay.Clear();
		LastOrderedTileFlyDragCount = 0;
		
		DrawLinesForCurrentTilesDisplay();
	}
	
	/// <summary>
	/// Needs a Renderer on the model or a child; it projects the model's lowest point from the main
	/// camera into UI camera space and hangs the label there by its top edge.
	/// </summary>
	void UpdateLabelPositionForTilePosition(TileAndLabelHolder holder)
	{
		Vector3 newWorldPos = holder.TileParentGO.transform.position;
		
		Renderer rend = holder.TileParentGO.GetComponentInChildren<Renderer>();
		
		newWorldPos.y = rend.bounds.min.y;
		
		Vector3 viewPos = MainCamera.WorldToViewportPoint(newWorldPos);
		Vector3 newPos = UICamera.ViewportToWorldPoint(viewPos);
		
		if(holder.TileLabelCount != null)
		{
			newPos.z = holder.TileLabelCount.transform.position.z;
			
			holder.TileLabelCount.transform.position = newPos;	
			
			holder.TileLabelCount.pivot = UIWidget.Pivot.Top;
		}
	}
}
