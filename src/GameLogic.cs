using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using com.ootii.Messages;
using Prime31;
using prime31.tween;

// All games are linked to the game logic and manage all interaction, game state, and animations

public class GameLogic : CoreMonoBehaviour {

	private TileBehaviour SelectedTile1;
	public GameBoardBehaviour BoardHolderforNow;
    public UnityEngine.LineRenderer Liney;
    
    public bool BoardAcceptsInputAtStart = true;
    public float LineWidth = 5f;
    public Color GoodLineColor = Color.green;
    public Color BadLineColor = Color.red;
    
	public List<TileBehaviour> SelectedTilesInDrag = new List<TileBehaviour>();
    public List<GameObject> LineJunctionNodes = new List<GameObject>();
    
    protected Vector3 PressStartScreenPos;

	public System.Action<TileBehaviour> NotifyTilePressed;
	public System.Action<TileBehaviour, TileBehaviour> NotifyTileReleased;

	private int press, hold, release;

	private TileBehaviour InitialPressTile;
    
    public bool UseSequentialExplosion = true;
    public float SequentialExplosionInterval = 0.15f;

    public GameObject ExplosionPrefab;
    
    public System.Action<TileBehaviour, int> NotifyAddedTileToDragList;
    public System.Action<TileBehaviour, int> NotifyRemovedTileFromDragList;
    public System.Action<List<TileBehaviour>> NotifyFinishRemovingTilesFromDragList;
    
    //if true the player is currently clicking and dragging
    public bool PressIsNowDrag { get; protected set; }

    private int InternalMinLinksForDetonation = 3;
    //how many links are required to create a giant slide mover
    public int MinLinksForDetonation {
        get { return InternalMinLinksForDetonation; }
        set {
            // The setter rejects anything below 2 and keeps the previous value.
            if (value >= Const_AbsoluteMinLinks) {
                InternalMinLinksForDetonation = value;
            } else {
                Debug.LogError("Unable to set MinLinksForDetonation to:" + value + " min size must be " +
                    Const_AbsoluteMinLinks);
            }
        }
    }
    private const int Const_AbsoluteMinLinks = 2;

    #region Mechanic Prevention Delegates
    public delegate bool CanTileStartDragOverrideSig(TileBehaviour potentialDragStart, GameLogic logic);
    public delegate bool CanTileJoinDragSequenceSig(TileBehaviour potentialNewTile, GameLogic logic,
        List<TileBehaviour> currentDragTilesNeverChange);
    public delegate bool CanDetonateTilesForDragSig(GameLogic logic, List<TileBehaviour> currentDragTilesNeverChange,
        ref string denyReason);

    /// <summary>
    /// when a player clicks on a tile this mechanic will get the first chance to deny the click from forming a new drag path, or continuing an existing drag path.
    /// default TRUE, meaning the player can start a drag on this tile.  If this is false the player WILL NOT initiate a drag, they will start a click/tap/press event
    /// </summary>
    public CanTileStartDragOverrideSig MechanicCanTileStartDrag;
    /// <summary>
    /// as the player drags around and gets near enough to a new tile this mechanic gets the first chance to deny the inclusion of that tile in the current drag
    /// if you wanted to make it so certain tile types never link to others.  or tiles of type A cant link to B but B can link to A, when the drag tries to 
    /// expand to A after having added B it will be denied if that rule has been implemented. a good reason to ditch the existing drag and remove tiles after this index in the list.
    /// default TRUE- meaning the player can drag onto a new tile and add that tile to the links
    /// </summary>
    public CanTileJoinDragSequenceSig MechanicCanTileJoinDrag;
    /// <summary>
    /// when a player releases a mouse button or finished a drag on the last tile, this mechanic gets the first chance to deny the release from detonating any tiles.
    /// i.e. if you linked 3 tiles together but the minimum for detonation is 5, or if you linked tiles together that somehow were invalid, or made up an invalid configuration such
    /// as min rows completed to detonate.  or maybe you wanted to play a sound and punish the user if they linked together too many 2x2 squares for this design.  anyway the release
    /// is denied and the drag links are all deselected and the player can continue playing from there.
    /// default: TRUE - meaning that links formed are valid for detonation
    /// </summary>
    public CanDetonateTilesForDragSig MechanicCanDetonateTilesForDrag;
    #endregion

    public GameObject LineJunctionNodePrefab;
    public TestLinkDrawer GR;

    /// <summary>
    /// Incremented once per accepted detonation. Each run passes its own id to every notification
    /// and tile call so they can be told apart.
    /// </summary>
    private int TileDetonationId;
	#region Mechanic Notifications
    /// <summary>one of the first notifications that is fired when a player releases and a group of links will be removed.
    /// this does NOT fire if the tiles were invalid and were denied for detonation.  this should fire as soon as the detonation
    /// comes into existence, so after MechanicCanDetonateTilesForDrag returns true.  at this point the player can no longer
    /// touch the board and no more drag/press/release events will fire because the board is locked.
    /// </summary>
    public System.Action<List<TileBehaviour>, int> NotifyTileDetonation;
    public System.Action<int> NotifyTileDetonationComplete;
    public System.Action<int> NotifyBoardRestoredAfterDetonation;
    /// <summary>fires when an invalid detoantion was attempted but the player released before they passed the MinLinksForDetonation size</summary>
    public System.Action<int> NotifyNotEnoughTileDetonation;

    /// <summary>
    /// if you want to do a slightly more complicated restore animation.  this fired just BEFORE the restore function is fired
    /// and after the explosion for that tile if one is triggered.
    /// </summary>
    public System.Action<PreTileDetonationData> NotifyPreDetonationForTileBehaviour;
    /// <summary>
    /// Passed by value to each pre-detonation listener, once per tile.
    /// </summary>
    public struct PreTileDetonationData {
        public TileBehaviour TileDetonating;
        public int DetonationSequenceId;
        public bool IsSequential;
        public float SequentialExplosionInterval;

        public PreTileDetonationData(TileBehaviour tile, int sequenceId, bool seq, float interval) {
            TileDetonating = tile;
            DetonationSequenceId = sequenceId;
            IsSequential = seq;
            SequentialExplosionInterval = interval;
        }
    }

    /// <summary>
    /// when user finishes or releases a drag and no detonation is occurring because of mechanic
    /// denies, this is the error message to display.  it contains the list of tiles that were denied
    /// and players could still be holding down the release button so check for that
    /// </summary>
    public System.Action<TileDetonationDeniedByMechanicArgs> NotifyTileDetonationDeniedByMechanic;
    /// <summary>
    /// TilesInDetonation is the live drag list, and it is emptied as soon as the deny notification
    /// returns. Handlers that keep the tiles must copy them.
    /// </summary>
    public struct TileDetonationDeniedByMechanicArgs {
        public string MechanicDenyReason;
        public GameLogic TheGameLogic;
        public List<TileBehaviour> TilesInDetonation;

        public TileDetonationDeniedByMechanicArgs(string mechanicReason, GameLogic logic, List<TileBehaviour> tiles) {
            MechanicDenyReason = mechanicReason;
            TheGameLogic = logic;
            TilesInDetonation = tiles;
        }
    }

	public System.Action<GameLogic, List<TileBehaviour>, int> NotifyRestoreTilesAfterExploded;
    #endregion Mechanic Notifications

    public delegate Color GetLineColorDelSig(GameLogic logic);
    public GetLineColorDelSig MechanicGetLineColor;
	//-------------------------------
    // initialization code
	//-------------------------------
	protected override void Start()
    {        
		base.Start();

        Liney.useWorldSpace = true;

		if (BoardAcceptsInputAtStart) {
			BoardAcceptingInput = true;
		}

        Debug.Log("Board initially accepting input:" + BoardAcceptsInputAtStart);
    }	
	//-------------------------------
    // tile selection tracking
	//-------------------------------
	public const float DisplayLayerZ_TilePresentation = 0f;
    protected float DisplayLayerZ_TilePrimaryInterp = 50.0f;
    protected float DisplayLayerZ_TileSecondaryInterp = 100.0f;
    protected float DisplayLayerZ_LineDraw = -50f;
    protected float DisplayLayerZ_Particles = -70f;

	public const float DisplayLayerZ_TileSelectedPresentation = -15f;
	public const float DisplaylayerZ_TileSelectedPopPresentation  = -30f;
	public const float DisplayLayerZ_Background = 150f;
	
	public delegate bool CanFlipFlopTilesSig(TileBehaviour tile1, TileBehaviour tile2, GameLogic logic);
	public CanFlipFlopTilesSig MechanicCanFlipFlopTiles;

	public delegate bool CanSelectTileSig(TileBehaviour tile);
	public CanSelectTileSig MechanicCanSelectTile;

	public System.Action<TileBehaviour, TileBehaviour> NotifyTileFlipFlopStarted;
	

    public bool BoardAcceptingInput { get; set; }
    public bool BoardLockedForTileDetonation { get; protected set; }
    /// <summary>
    /// if youre in a popup and you dont want any tile clicks to be accepted by the parent board behind it use this
    /// </summary>
    public bool IsBoardAcceptingInput() {
        // Input needs both the external switch and the absence of a running detonation.
        return BoardAcceptingInput && !BoardLockedForTileDetonation;
    }
    
    public void EndGameMode( bool DetonateLinkedTiles )
	{

	}
	
	//-------------------------------
	// input handling
	//-------------------------------
	void Update()
	{
        // While locked, presses, holds and releases are all ignored, so no drag can start during a
        // detonation.
        if (!IsBoardAcceptingInput()) {
            return;
        }

		if (Input.GetMouseButtonDown(0))
		{
			StartPress(Input.mousePosition);
		}
		else if (Input.GetMouseButtonUp(0))
		{
			EndPress(Input.mousePosition);
		}
		else if (Input.GetMouseButton(0))
		{
			UpdatePress(Input.mousePosition);

		}
	}
    //called when player first presses screen or mouse
    void StartPress(Vector3 pressScreenPos)
	{
		PressStartScreenPos = pressScreenPos;
		press++;
        InitialPressTile = GetTileUnderPoint(pressScreenPos, Vector2.one);
        PressIsNowDrag = false;
        // Every press starts with an empty chain and no line visuals.
        EmptyDragTilesList();
        if (InitialPressTile != null) {
            if (NotifyTilePressed != null) {
                NotifyTilePressed(InitialPressTile);
            }
            // Listeners are notified before the tile itself reacts to the press.
            InitialPressTile.TilePressed(this);
        }
	}    	
    //called at least once per frame whenever the player is still holding down the mouse, after the start press
    void UpdatePress(Vector3 pressScreenPos)
    {         
        hold++;

		//verify if we're waiting on a tween, dont raycast at it
		TileBehaviour cur = GetTileUnderPoint(pressScreenPos, new Vector2(0.7f, 0.7f));
        // A tile in the middle of a swap animation is treated as empty space, so it can neither
        // start nor join a chain.
        if (cur != null && cur.IsDoingFlipTween) {
            cur = null;
        }

		//---------------
		//first check if the player is beginning a new drag from the initial tile under the cursor
        //also need to verify that the player is currently over a different tile, not starting a new drag/press on the same tile they just finished on
        if (!PressIsNowDrag && InitialPressTile != null && cur != null && cur != InitialPressTile ) {
            bool PreventDragForMechanic = false;
            if (MechanicCanTileStartDrag != null) {
                if (!MechanicCanTileStartDrag(InitialPressTile, this)) {
                    PreventDragForMechanic = true;
                }
            }

            if (!PreventDragForMechanic) {
                PressIsNowDrag = true;
				// A drag cancels any pending tap selection, so a half-made swap cannot survive
				// into the chain.
				DetargetSelectedTileForDrag();
                EmptyDragTilesList();
                AddTileToDrag(InitialPressTile);
            }
        }
        //---------------
        //determine if the player is over a new tile and if its adjacent to the current last tile for dragging/linking
        if (PressIsNowDrag && cur != null) {
            if (!SelectedTilesInDrag.Contains(cur)) {
                TileBehaviour LastDragTile = SelectedTilesInDrag[SelectedTilesInDrag.Count - 1];
                // A link needs consent from both tiles, so a one-way rule on either side blocks
                // it.
                if (LastDragTile.CanLinkToTile(cur) && cur.CanLinkToTile(LastDragTile)) {
                    int diffX = Mathf.Abs(LastDragTile.BoardPosX - cur.BoardPosX);
                    int diffY = Mathf.Abs(LastDragTile.BoardPosY - cur.BoardPosY);
                    // Any of the 8 surrounding cells counts, diagonals included. From (2,3), a
                    // move to (3,4) gives diffX 1 and diffY 1 and is accepted. A move to (2,5) is
                    // rejected.
                    if (diffX <= 1 && diffY <= 1) {
                        bool PreventDragAddForMechanic = false;
                        if (MechanicCanTileJoinDrag != null) {
                            if (!MechanicCanTileJoinDrag(cur, this, SelectedTilesInDrag)) {
                                PreventDragAddForMechanic = true;
                            }
                        }
                        //notify mechanics if they want to say the link is invalid
                        if (!PreventDragAddForMechanic) {
                            AddTileToDrag(cur);
                        }
                    }
                }
            } else if(cur != SelectedTilesInDrag[SelectedTilesInDrag.Count-1]) {
				//the tile is currently in the drag, so if its not the last tile
				//we will iterate backwards in our list of selected tiles and prune off any that were added after it
				for (int i = SelectedTilesInDrag.Count - 1; i >= 0; i--) {
					if (cur != SelectedTilesInDrag[i]) {						
						RemoveTileAtIndex(i);
					} else {
						break;
					}
				}

                if (NotifyFinishRemovingTilesFromDragList != null) {
                    NotifyFinishRemovingTilesFromDragList(SelectedTilesInDrag);
                }
            }
        }        

		DrawLinkLinesForSelectedTilesInDrag(pressScreenPos, true);
    }

    private void AddTileToDrag(TileBehaviour tile) {
		SelectedTilesInDrag.Add(tile);
        AddNodeLinkJunctionForTile(tile);
		tile.TileAddedToDrag(SelectedTilesInDrag.Count);
        if (NotifyAddedTileToDragList != null) {
            NotifyAddedTileToDragList(tile, SelectedTilesInDrag.Count);
        }
    }

	/// <summary>
	/// LineJunctionNodes runs in parallel with SelectedTilesInDrag. Index i must be removed from
	/// both lists together.
	/// </summary>
	private void RemoveTileAtIndex(int index) {
		TileBehaviour tile = SelectedTilesInDrag[index];
        tile.TileRemovedFromDrag();

		SelectedTilesInDrag.RemoveAt(index);
        RemoveNodeLinkJunctionAtIndex(index);

        if (NotifyRemovedTileFromDragList != null) {
            NotifyRemovedTileFromDragList(tile, SelectedTilesInDrag.Count);
        }
	}

	private void EmptyDragTilesList() {
		SelectedTilesInDrag.Clear();
        ClearLineVisibleElements();
    }

    private void AddNodeLinkJunctionForTile(TileBehaviour tile) {
        Vector3 nodePos = tile.transform.position;
        // Junction nodes sit on the line-drawing depth, not at the tile's own depth.
        nodePos.z = DisplayLayerZ_LineDraw;
        var node = Instantiate(LineJunctionNodePrefab, nodePos, LineJunctionNodePrefab.transform.rotation) as GameObject;
        LineJunctionNodes.Add(node);
    }

    private void RemoveNodeLinkJunctionAtIndex(int index) {
        if (index >= 0 && index < LineJunctionNodes.Count) {
            var node = LineJunctionNodes[index];
            LineJunctionNodes.RemoveAt(index);
            Destroy(node);
        }        
    }
    
    private void ClearLineVisibleElements() {
        GR.ClearLines();
        // Removal runs from the end so the indices stay valid while the list shrinks.
        for(int i = LineJunctionNodes.Count-1; i >= 0; i--) {
            RemoveNodeLinkJunctionAtIndex(i);
        }
    }

	//called when player first releases the mouse
    void EndPress(Vector3 releaseScreenPos) {    		
        release++;
		var cur = GetTileUnderPoint(Input.mousePosition, Vector2.one);
		if (NotifyTileReleased != null) {
			NotifyTileReleased (cur, InitialPressTile);
		}        

        // A tap counts only when no drag formed and the release lands on the pressed tile.
        // Pressing and releasing over empty space passes null, which clears any current selection.
        if (!PressIsNowDrag && InitialPressTile == cur) {
            ProcessNewTileSelected(cur);
        }

        //if there's less than the required number of links for a detonation remove the selected tiles and exit
        if (SelectedTilesInDrag.Count < MinLinksForDetonation) {

            // The too-short notification fires only for real drags, never for taps.
            if (PressIsNowDrag && NotifyNotEnoughTileDetonation != null) {
                NotifyNotEnoughTileDetonation(SelectedTilesInDrag.Count);
            }
            
            EmptyDragTilesList();
            DrawLinkLinesForSelectedTilesInDrag(releaseScreenPos, false);
        } else {
            bool ProcessGroupDetonation = true;
            string mechanicDenyReason = string.Empty;
            if (MechanicCanDetonateTilesForDrag != null) {                
                 ProcessGroupDetonation = MechanicCanDetonateTilesForDrag(this, SelectedTilesInDrag, ref mechanicDenyReason);
            }
            if (ProcessGroupDetonation) {
                TileDetonationId++;
                // Unity runs the coroutine up to its first yield before StartCoroutine returns.
                // NotifyTileDetonation has fired and the board is locked by the time the next line
                // runs.
                StartCoroutine(DetonateTheGroup(TileDetonationId));
                // Passing false redraws the chain without the trailing segment to the cursor.
                DrawLinkLinesForSelectedTilesInDrag(releaseScreenPos, false);
            } else {
                //tiles were selected but a mechanic denied them so reset them
                if (NotifyTileDetonationDeniedByMechanic != null) {
                    TileDetonationDeniedByMechanicArgs args = 
                        new TileDetonationDeniedByMechanicArgs(mechanicDenyReason, this, SelectedTilesInDrag);
                    NotifyTileDetonationDeniedByMechanic(args);
                }

                EmptyDragTilesList();
                DrawLinkLinesForSelectedTilesInDrag(releaseScreenPos, false);
            }
        }

        // Reset so the next press starts from a clean state whatever path was taken above.
        InitialPressTile = null;
        PressIsNowDrag = false;
    }

    private IEnumerator DetonateTheGroup(int tileDetonationId) {        
        if (NotifyTileDetonation != null) {
            // Handlers get the live drag list and are called before the board locks. Anything they
            // need later has to be copied now.
            NotifyTileDetonation(SelectedTilesInDrag, tileDetonationId);
        }
        BoardLockedForTileDetonation = true;
        // Snapshot of the chain. SelectedTilesInDrag is cleared further down, so the restore step
        // and its handlers work from this copy, not from the live list.
        List<TileBehaviour> localSelectedTileList = new List<TileBehaviour>(SelectedTilesInDrag);                

        //if there is fancier animation prior to startint the detonation animation give it time to run
        float presequencePauseInterval = 0.25f;
        yield return new WaitForSeconds(presequencePauseInterval);

        //immediately after the final pause about to destroy tiles- we clear out the line funkyness
        ClearLineVisibleElements();

        for(int i = 0; i < localSelectedTileList.Count; i++) {
            // An interval of zero or less falls back to 0.15s. The same value goes to listeners,
            // even when explosions are not sequential.
            float sequentialInterval = SequentialExplosionInterval > 0 ? SequentialExplosionInterval : 0.15f;           
            TileBehaviour tile = localSelectedTileList[i];

            if (NotifyPreDetonationForTileBehaviour != null) {
                // i is the tile's position in the chain: 0 for the tile the drag started on.
                var detData = new PreTileDetonationData(tile, i, UseSequentialExplosion, sequentialInterval);
                NotifyPreDetonationForTileBehaviour(detData);
            }

			//create the explosion particle            
			Vector3 spawnpos = tile.transform.position;
			spawnpos.z = DisplayLayerZ_Particles;
            GameObject particleGO = null;          
            if (ExplosionPrefab != null) {
                particleGO = Instantiate(ExplosionPrefab, spawnpos, ExplosionPrefab.transform.rotation) as GameObject;
                GameObjectHelpers.FindOrCreateComponentOnGameObject<PollingParticleSystemCleanup>(particleGO);
            } else {
                if (TheTileVisualPrefabFactory.Instance != null) {
                    particleGO = TheTileVisualPrefabFactory.Instance.CreateTileDetonationParticle(tile.TileType, spawnpos, true);
                }
            }
            if (particleGO == null) {
                Debug.LogError("Couldn't create tile detonation particle for tile type:" + tile.TileType);
            }

            //even though the restore function hasnt fired yet, clear its existence on the gameboard
            tile.Exploded(tileDetonationId);

            // Without sequential mode the loop has no yield, so every tile explodes in the same
            // frame.
            if (UseSequentialExplosion) {
                yield return new WaitForSeconds(sequentialInterval);
            }            
        }

        if (NotifyTileDetonationComplete != null) {
            NotifyTileDetonationComplete(tileDetonationId);
        }

        //always use a little pause after the last tile has exploded
        float postExplodePauseInterval = 0.5f;
        yield return new WaitForSeconds(postExplodePauseInterval);

        // A restore handler replaces the default restore completely. It must restore the tiles
        // itself.
        if (NotifyRestoreTilesAfterExploded != null) {
            NotifyRestoreTilesAfterExploded(this, localSelectedTileList, tileDetonationId);
        } else {
            InternalRestoreTilesAfterExploded(localSelectedTileList, tileDetonationId);
        }

        // Emptied only after restoring, while the board is still locked, so input never sees a
        // half-finished chain.
        EmptyDragTilesList();
        // Input can resume only after the unlock. The restored notification fires after this, so
        // its handlers see an unlocked board.
        BoardLockedForTileDetonation = false;

        if (NotifyBoardRestoredAfterDetonation != null) { 
            NotifyBoardRestoredAfterDetonation(tileDetonationId);
        }
    }

    /// <summary>
    /// a default, simply way to destroy/restore exploded tiles.  leaves a hole in the game board
    /// </summary>
    public void InternalRestoreTilesAfterExploded(List<TileBehaviour> destroyedTiles, int tileDetonationId) {
        for(int ti = 0; ti < destroyedTiles.Count; ti++) {
            TileBehaviour tile = destroyedTiles[ti];            
            tile.RestoreAfterExploded(tileDetonationId);
        }
    }
    
    //draw line renderers between each linked node
	void DrawLinkLinesForSelectedTilesInDrag(Vector3 pressScreenPos, bool drawLineFromLastNodeToPressPos) {
        bool UseShaderLine = false;

		if (SelectedTilesInDrag.Count > 0) {
            if (UseShaderLine) {
                int LineCount = SelectedTilesInDrag.Count + 1;
                Liney.SetVertexCount(LineCount);

                Liney.SetColors(GoodLineColor, GoodLineColor);
                Liney.SetWidth(LineWidth, LineWidth);
            
                if (SelectedTilesInDrag.Count >= MinLinksForDetonation) {
                    Liney.SetColors(GoodLineColor, GoodLineColor);
                } else {
                    Liney.SetColors(BadLineColor, BadLineColor);
                }

                int idx = 0;
                for (int i = 0; i < LineCount-1; i++) {
                    Vector3 pos = SelectedTilesInDrag[i].transform.position;
                    pos.z = DisplayLayerZ_LineDraw;
                    Liney.SetPosition (idx, pos);
                    idx++;
                }

                Vector3 Pos1 = Camera.main.ScreenToWorldPoint(pressScreenPos);
                Pos1.z = DisplayLayerZ_LineDraw;
                Liney.SetPosition (idx, Pos1);
            } else {
                GR.ClearLines();
                // A line-colour mechanic overrides the good/bad colouring based on chain length.
                if (MechanicGetLineColor != null) {
                    Color LineColor = Color.white;
                    LineColor = MechanicGetLineColor(this);
                    GR.SetLineColor(LineColor);
                } else {
                    if (SelectedTilesInDrag.Count >= MinLinksForDetonation) {                        
                        GR.SetLineColor(GoodLineColor);
                    } else {                        
                        GR.SetLineColor(BadLineColor);
                    }
                }

                

                for (int i = 0; i < SelectedTilesInDrag.Count; i++) {
                    // Every tile except the last connects to its successor. The last one draws a
                    // segment to the cursor only while the press is still held.
                    if (i < SelectedTilesInDrag.Count-1) {
                        Vector3 pos = SelectedTilesInDrag[i].transform.position;
                        pos.z = DisplayLayerZ_LineDraw;
                        Vector3 pos2 = SelectedTilesInDrag[i+1].transform.position;
                        pos2.z = DisplayLayerZ_LineDraw;                   

                        GR.AddLineForceNormal(pos, pos2, LineWidth, Vector3.back);
                    } else if (drawLineFromLastNodeToPressPos) {
                        Vector3 pos = SelectedTilesInDrag[i].transform.position;
                        pos.z = DisplayLayerZ_LineDraw;
                        Vector3 pos2 = Camera.main.ScreenToWorldPoint(pressScreenPos);
                        pos2.z = DisplayLayerZ_LineDraw;

                        GR.AddLineForceNormal(pos, pos2, LineWidth, Vector3.back);
                    }
                }                
            }
		}		
    }

	private void DetargetSelectedTileForDrag() {
		DetargetSelectedTileForReason(ETileUnSelectReason.DragStarted);
	}

    /// <summary>
    /// Returns true only when a tile was actually selected and has now been deselected.
    /// </summary>
    public bool DetargetSelectedTileForReason(ETileUnSelectReason reason) {
        if (SelectedTile1 != null) {
            SelectedTile1.TileIsUnSelected(this, reason);
            SelectedTile1 = null;
            return true;
        }
        return false;
    }

    private void ProcessNewTileSelected(TileBehaviour tile)
    {
        if (tile == null && SelectedTile1 != null)
        {
            //player is clicking away from null and there's a selection so we need to detarget it and do nothing
            SelectedTile1.TileIsUnSelected(this, ETileUnSelectReason.DeTargeted);
            SelectedTile1 = null;
        }
        //the player has selected a non-null tile that is also non null, so check if its the same tile
        //in which case its a double click for deselection
        else if (tile != null && tile == SelectedTile1)
        {
            SelectedTile1.TileIsUnSelected(this, ETileUnSelectReason.DeTargeted);
            SelectedTile1 = null;
        }
        //if were clicking on a tile, and theres no other tile to work with, just select it
        else if (tile != null && SelectedTile1 == null)
        {
			//see if we're allowed to select it before we do
			bool mayQuickSelect = true;
			if (MechanicCanSelectTile != null) {
				if (MechanicCanSelectTile(tile) == false) {
					mayQuickSelect = false;
				}
			}

			if (mayQuickSelect) {
				SelectedTile1 = tile;
				SelectedTile1.TileIsSelected(this);
			}
        }
        else if (tile != null && SelectedTile1 != null && tile != SelectedTile1)
        {
            // No swap while either tile is animating. The current selection stays in place, so a
            // later tap can retry.
            if (tile.IsDoingFlipTween || SelectedTile1.IsDoingFlipTween) {
                return;
            }

            // A veto here or from the mechanic below also leaves the selection untouched.
            if (tile.CanDoReplacementMoves == false || SelectedTile1.CanDoReplacementMoves == false) {
                return;
            }
			if (MechanicCanFlipFlopTiles != null) {
				if (MechanicCanFlipFlopTiles(SelectedTile1, tile, this) == false) {
					return;
				}
			}

			// The selected tile is told about the deselection before the swap starts, with its own
			// reason.
			SelectedTile1.TileIsUnSelected(this, ETileUnSelectReason.PreTileFlip);
            DoTileFlipFlop(SelectedTile1, tile);

			if (NotifyTileFlipFlopStarted != null) {
				NotifyTileFlipFlopStarted(SelectedTile1, tile);
			}

            SelectedTile1 = null; //need to null this out to stop double clicks from occurring without the user releasing screen after each click
        }
    }
    
    private void DoTileFlipFlop(TileBehaviour primaryTile, TileBehaviour secondaryTile) {
        TileBehaviour pridInt = primaryTile;
        TileBehaviour seccInt = secondaryTile;
        
        // Each tile learns its partner before any transform moves.
        pridInt.SetFlippingToNewPosition(seccInt);
        seccInt.SetFlippingToNewPosition(pridInt);
            
        //actually do a tween for the two positions to switch
        Vector3 oldPrimaryPos = pridInt.transform.position;
        Vector3 oldSecondaryPos = seccInt.transform.position;
        // The two tiles are pushed to different depths during the swap so their paths don't
        // overlap at one z. The tweens end at the saved original positions, which restores each
        // tile's z.
        Vector3 interPos = pridInt.transform.position;
        interPos.z = DisplayLayerZ_TilePrimaryInterp;
        Vector3 interSecondaryPos = seccInt.transform.position;
        interSecondaryPos.z = DisplayLayerZ_TileSecondaryInterp;

        pridInt.transform.position = interPos;
        seccInt.transform.position = interSecondaryPos;

        float pschainAnimTime = 0.75f;
        Tween flipPositionTweenPrimary = new Tween(pridInt.transform, pschainAnimTime, new TweenConfig()
            .position(oldSecondaryPos, false).setEaseType(EaseType.QuadOut));
        // The relative scale with two Yoyo iterations at half the move time shrinks the tile and
        // brings it back. That takes 0.375s each way, ending when the 0.75s move ends. The primary
        // tile shrinks by 25%.
        Tween pushPositionTweenPrimary = new Tween(pridInt.transform, pschainAnimTime * 0.5f, new TweenConfig()
            .scale(-0.25f * pridInt.transform.localScale, true).setIterations(2, LoopType.Yoyo));

        TweenFlow primaryFlow = new TweenFlow().insert(0.0f, flipPositionTweenPrimary).insert(0.0f, pushPositionTweenPrimary);
        // Each tile gets its own completion callback when its animation flow finishes.
        primaryFlow.setOnCompleteHandler(pridInt.OnGoKitTweenCompleteFlipPositionNotification);
        Go.addTween(primaryFlow);
        primaryFlow.play();
        
        Tween flipPositionTweenSecondary = new Tween(seccInt.transform, pschainAnimTime, new TweenConfig()
            .position(oldPrimaryPos, false).setEaseType(EaseType.QuadOut));           
        // The secondary tile shrinks more, by 55%, so the two tiles read differently while
        // crossing.
        Tween pushPositionTweenSecondary = new Tween(seccInt.transform, pschainAnimTime * 0.5f, new TweenConfig()
            .scale(-0.55f * seccInt.transform.localScale, true).setIterations(2, LoopType.Yoyo));
        
        TweenFlow secondaryFlow = new TweenFlow().insert(0.0f, flipPositionTweenSecondary).insert(0.0f, pushPositionTweenSecondary);
        secondaryFlow.setOnCompleteHandler(seccInt.OnGoKitTweenCompleteFlipPositionNotification);
        Go.addTween(secondaryFlow);
        secondaryFlow.play();
    }

    private GameObject GetTileGoUnderPoint(Vector3 screenPoint) {
        Ray ray = Camera.main.ScreenPointToRay(screenPoint);
        // Only colliders on the "Tiles" layer are hit. The mask is the single bit for that layer's
        // index.
        int layer_mask = 1 << LayerMask.NameToLayer("Tiles");
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, layer_mask)) {
            return hit.collider.gameObject;
        }
        return null;
    }
	
	//nearToCenterXYPct is how close they have to be to the center to be a valid selection
    private TileBehaviour GetTileUnderPoint(Vector3 screenPoint, Vector2 nearToCenterXYPct) {
        Ray ray = Camera.main.ScreenPointToRay(screenPoint);
        int layer_mask = 1 << LayerMask.NameToLayer("Tiles");
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, layer_mask)) {     
			Vector3 hitPoint = hit.point;
			Vector3 relativeCenter = hit.collider.bounds.center - hitPoint;
			float PctX = Mathf.Abs(relativeCenter.x / hit.collider.bounds.extents.x);
			float PctY = Mathf.Abs(relativeCenter.y / hit.collider.bounds.extents.y);

			// The x and y checks are independent, so the accepted region is a rectangle around the
			// centre.
			if (nearToCenterXYPct.x >= 1.0f || nearToCenterXYPct.x >= PctX) {
				if (nearToCenterXYPct.y >= 1.0f || nearToCenterXYPct.y >= PctY) {
					GameObject tileGO = hit.collider.gameObject;
					if (tileGO != null) {
						return tileGO.GetComponent<TileBehaviour>();
					}
				}
			}
        }
        return null;
    }
}
