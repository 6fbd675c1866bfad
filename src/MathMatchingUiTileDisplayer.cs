/*
 * Keeps floating NGUI labels over board tiles showing each tile's value, plus one label above the
 * sequence row showing the equation being built. A tile gets its label lazily on its first
 * UpdateTextLabelForTile call, and the pair is recorded in BoardTileAndValueLabelBinder. Update
 * re-projects every recorded label each frame, and RemoveLabelForDetonation unbinds and destroys
 * one. SetupForNewSequence replaces the equation label, and UpdateCurrentDisplayForSelection
 * rewrites it and recolours it as the drag selection changes.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class MathMatchingUiTileDisplayer : CoreMonoBehaviour {
	public Camera MainCamera;
	public Camera UICamera;
	public GameObject TileSequenceRowGO;
	public FloatingTextFactoryNGUI TileCountLabelFactory;
	public TestLinkDrawer GR;
	public UILabel CurrentValueLabel;
	public Tween CurrentValueLabelTween;
	protected float DisplayLayerZ_TileValues = -100f;
	
	/// <summary>
	/// Update dereferences each entry's TileComp every frame, so RemoveLabelForDetonation takes the
	/// entry out of this list rather than only destroying its label.
	/// </summary>
	public List<TileAndLabelHolder> BoardTileAndValueLabelBinder = new List<TileAndLabelHolder>();
	public Color ValueLabelColor = Color.white;
	
	[System.Serializable]
	public class TileAndLabelHolder {
		public ETileType TileType;
		public TileBehaviour TileComp;
		public Tween TileVisualScaleTween { get; set; }

		public UILabel LabelTileValue;
		public Tween TileLabelCountScaleTween { get; set; }
		
		
		public TileAndLabelHolder(ETileType newTileType, TileBehaviour newTile, UILabel newTileLabelCount) {
			this.TileType = newTileType;
			this.TileComp = newTile;
			this.TileVisualScaleTween = null;
			this.LabelTileValue = newTileLabelCount;
			this.TileLabelCountScaleTween = null;
		}
	}
	protected override void Awake() {
		base.Awake();
		if (this.MainCamera == null) {
			Debug.LogError("No MainCamera Set");
		}
		if (this.UICamera == null) {
			Debug.LogError("No UICamera Set");
		}
		
		if (this.TileSequenceRowGO == null) {
			Debug.LogError("No TileSequenceRowGO");
		}
		if (this.TileCountLabelFactory == null) {
			Debug.LogError("No TileCountLabelFactory");
		}
		if (this.GR == null) {
			Debug.LogError("No GR");
		}		
	}

	/// <summary>
	/// Re-projects every label each frame so the labels follow their tiles as the tiles move.
	/// </summary>
	void Update() {
		foreach(TileAndLabelHolder tlh in BoardTileAndValueLabelBinder) {
			UpdateLabelPositionForTilePosition(tlh);
		}
	}
	
	/// <summary>
	/// The lookup compares by reference. A tile without an entry gets a new label, which already
	/// has its text set; text, colour and position are then set again here, so the label is placed
	/// at once rather than waiting for the next Update. The cast requires TileExtraDataObj to be a
	/// MathMatchingTileExtraData.
	/// </summary>
	public void UpdateTextLabelForTile(TileBehaviour tile) {
		TileAndLabelHolder found = BoardTileAndValueLabelBinder.Find( (TileAndLabelHolder tlh) => { return tlh.TileComp == tile; });
		if (found == null) {
			found = this.AddTileAndCreateValueLabel(tile);
		}
		UILabel label = found.LabelTileValue;
		MathMatchingMechanics.MathMatchingTileExtraData extraData = (MathMatchingMechanics.MathMatchingTileExtraData) found.TileComp.TileExtraDataObj;
		label.text = extraData.TileValue.ToString();
		found.LabelTileValue.color = this.ValueLabelColor;
		this.UpdateLabelPositionForTilePosition(found);
	}

	/// <summary>
	/// Does nothing for a tile that has no label. Only the label's game object is destroyed; the
	/// tile itself is left alone.
	/// </summary>
	public void RemoveLabelForDetonation(TileBehaviour tile){
		TileAndLabelHolder found = BoardTileAndValueLabelBinder.Find( (TileAndLabelHolder tlh) => { return tlh.TileComp == tile; });
		if (found != null) {
			BoardTileAndValueLabelBinder.Remove(found);
			found.TileComp = null;
			Destroy(found.LabelTileValue.gameObject);
			found = null;
		}
	}

	private TileAndLabelHolder AddTileAndCreateValueLabel(TileBehaviour tile) {
		if (tile == null) {
			Debug.LogError("Null tile passed in");
		}
		
		// Adding the holder to the list means that later lookups for this tile find it instead of
		// creating a second label.
		UILabel newLabelCount = TileCountLabelFactory.CreateNewFloatingText();
		TileAndLabelHolder holder = new TileAndLabelHolder(tile.TileType, tile, newLabelCount);

		UILabel label = newLabelCount;
		MathMatchingMechanics.MathMatchingTileExtraData extraData = (MathMatchingMechanics.MathMatchingTileExtraData) tile.TileExtraDataObj;
		label.text = extraData.TileValue.ToString();
		newLabelCount.color = this.ValueLabelColor;
		BoardTileAndValueLabelBinder.Add(holder);
		return holder;
	}
	
	
	private void UpdateLabelPositionForTilePosition(TileAndLabelHolder holder){
		// Keeps x and z from the proxy transform but takes y from the centre of the child
		// renderer's bounds. The label therefore sits at the mesh's vertical middle, which differs
		// from the transform position when the mesh isn't centred on its pivot.
		Vector3 calculatedPosition = holder.TileComp.TileVisibleProxy.transform.position;
		Renderer ren = holder.TileComp.TileVisibleProxy.GetComponentInChildren<Renderer>();
		Vector3 tileMiddleCenterBounded = ren.bounds.center;
		calculatedPosition.y = tileMiddleCenterBounded.y;
		// The main camera turns the world point into viewport fractions, and the UI camera turns
		// those same fractions back into its own world space. For example, a tile at the screen
		// centre gives viewport (0.5, 0.5, d), and the label lands at the UI camera's centre. The
		// viewport z is the distance from the main camera, which is why z is replaced below.
		Vector3 viewportFuckery = MainCamera.WorldToViewportPoint(calculatedPosition);
		Vector3 wrongUICam = UICamera.ViewportToWorldPoint(viewportFuckery);
				
		if (holder.LabelTileValue != null) {
			//discretely set the z so the device doesn't need lower precision for floats
			wrongUICam.z = holder.LabelTileValue.transform.position.z;
			holder.LabelTileValue.transform.position = wrongUICam;
			// A centre pivot puts the middle of the label, not its corner, on the projected point.
			holder.LabelTileValue.pivot = UIWidget.Pivot.Center;
		}		
	}

	/// <summary>
	/// Both fields are nulled after destruction, so calling this again does nothing.
	/// </summary>
	public void DestroyCurrentDisplay() {
		if (CurrentValueLabelTween != null) {
			CurrentValueLabelTween.destroy();
			CurrentValueLabelTween = null;
		}
		if (this.CurrentValueLabel != null) {
			Destroy(CurrentValueLabel.gameObject);
			CurrentValueLabel = null;
		}
	}
	
	public void SetupForNewSequence(MathMatchingMechanics.MathSequenceHolder newSequence) {
		DestroyCurrentDisplay();
		UILabel currentSequenceLabel = TileCountLabelFactory.CreateNewFloatingText();
		// This text is only temporary; the built equation replaces it further down.
		currentSequenceLabel.text = newSequence.ValueToBuild.ToString(); 
		Vector3 calculatedPosition = TileSequenceRowGO.transform.position;
		Vector3 viewportFuckery = MainCamera.WorldToViewportPoint(calculatedPosition);
		Vector3 wrongUICam = UICamera.ViewportToWorldPoint(viewportFuckery);
		wrongUICam.z = currentSequenceLabel.transform.position.z;
		currentSequenceLabel.transform.position = wrongUICam;
		CurrentValueLabel = currentSequenceLabel;
		StringBuilder stringBuilder = new StringBuilder();
		// Every slot but the last appends x and its operator, and the last appends "= target". For
		// example, three values with operators "+" and "-" and target 7 give "x + x - x = 7". An
		// empty value list leaves the label blank.
		for (int i = 0; i < newSequence.ValuesUsedToBuild.Count; i++) {
			if (i == newSequence.ValuesUsedToBuild.Count - 1) {
				stringBuilder.AppendFormat("{0} = {1}", "x", newSequence.ValueToBuild);
			} else {
				stringBuilder.AppendFormat("{0} {1} ", "x", newSequence.HackOperationsString[i]);
			}
		}
		currentSequenceLabel.text = stringBuilder.ToString();
	}
	
	void TestCalcLabelScreenPct(UILabel label) {
		Vector2 scanned = Vector2.Scale(label.relativeSize, new Vector2(label.transform.localScale.x, label.transform.localScale.y));
		Debug.Log("scaned is: " + scanned);
		float ypct =scanned.y/480f;
		float xpct =scanned.x/(480f*ScreenHelpers.GetAspectRatio());
		Debug.Log("xpct:" + (xpct) + " ypct:" + (ypct));
	}
	
	/// <summary>
	/// Does nothing until SetupForNewSequence has created the label. Slots are filled in drag
	/// order: selected values 3 and 5 in that three-slot sequence give "3 + 5 - x = 7". Selected
	/// tiles beyond the slot count are not shown.
	/// </summary>
	public void UpdateCurrentDisplayForSelection(List<TileBehaviour> currentDragSelection, MathMatchingMechanics.MathSequenceHolder mathSequence) {
		if (CurrentValueLabel != null) {
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = 0; i < mathSequence.ValuesUsedToBuild.Count; i++) {
				bool specificTileInSelection = false;
				int specificTileValue = 0;
				if (i < currentDragSelection.Count) {
					specificTileInSelection = true;
					specificTileValue = ((MathMatchingMechanics.MathMatchingTileExtraData)currentDragSelection[i].TileExtraDataObj).TileValue;
				}
				string currentSelectionString = specificTileInSelection ? specificTileValue.ToString() : "x";
				
				if (i == mathSequence.ValuesUsedToBuild.Count - 1) {
					stringBuilder.AppendFormat("{0} = {1}", currentSelectionString, mathSequence.ValueToBuild);
				} else {
					stringBuilder.AppendFormat("{0} {1} ", currentSelectionString, mathSequence.HackOperationsString[i]);
				}
			}
			CurrentValueLabel.text = stringBuilder.ToString();
			
			// An exact match turns the label green and pops it. An existing tween is restarted
			// from just past its start rather than having a second one stacked on top.
			if (mathSequence.TilesCountAndSumExactEqual(currentDragSelection)) {
				CurrentValueLabel.color = Color.green;
				if (this.CurrentValueLabelTween != null) {
					CurrentValueLabelTween.goToAndPlay(float.Epsilon);
				} else {
					CurrentValueLabelTween = StartLabelPopTween(CurrentValueLabel.transform, true);
					// The handler clears the field only if it still holds this tween, so a newer
					// tween stored there is kept.
					CurrentValueLabelTween.setOnCompleteHandler((t) => { if (CurrentValueLabelTween == t) { CurrentValueLabelTween = null; } } );
				}
			} else {
				// Red means enough tiles are selected but without an exact match, for example
				// three needed, three selected and the wrong sum. White means the selection is
				// still short.
				if (currentDragSelection.Count >= mathSequence.NumberTilesToConstructValue) {
					CurrentValueLabel.color = Color.red;
				} else {
					CurrentValueLabel.color = Color.white;
				}
			}
		}		
	}	
	/// <summary>
	/// Rebuilds the label from scratch, so every slot shows x again.
	/// </summary>
	public void ResetCurrentDisplayCountToZero(MathMatchingMechanics.MathSequenceHolder mathsequence) {
		SetupForNewSequence(mathsequence);
	}
	

	/// <summary>
	/// Scale path is added to the label's scale: one and a half, then double, then back to it; the
	/// returned tween is added and played only when autoPlay is set.
	/// </summary>
	private Tween StartLabelPopTween(Transform tranny, bool autoPlay = true, float tweenTime = 0.5f) {
		Transform trans_ = tranny;
		// The path points are taken from the label's scale at call time: half of it, all of it,
		// then zero. The true flag hands them to scalePath as relative values.
		Vector3[] myPath = new Vector3[3] { trans_.localScale * 0.5f, trans_.localScale, Vector3.zero };
		TweenConfig vals_ = new TweenConfig().scalePath(new GoSpline(myPath), true);
		Tween returnVal = new Tween(trans_, tweenTime, vals_);
		if (autoPlay) {
			// With autoPlay false, the tween is returned without being registered or started.
			Go.addTween(returnVal);
			returnVal.play();
		}
		return returnVal;
	}
}
