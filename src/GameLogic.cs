/*
 * Simulates one truck run over a board as a state machine, to completion inside a single Rungame
 * call. The public Rungame stores the truck, the tile-object and road dictionaries and the end
 * position, then resets the result flags. It then loops StartState and ChangeState, and each
 * handler picks nextState. The path per tile goes through the tile interaction, the adjacent
 * source, pre-destination, destination and etc interactions, then Move, until GameEndCheck sets
 * gameClear and GameStop. Along the way the run records visited roads in RoadPathList and per-tile
 * success and fail directions in IndicatorDataDic. When AddAction is true, it also queues
 * GameActions on GamePlayer.Instance for playback.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
public class GameLogic
{
    /// <summary>
    /// Exposes the live list, which is cleared at the start of every run.
    /// </summary>
    public List<RoadTile> RoadPathList { get { return roadPathList; } }

    private TruckState currentState;
    private TruckState nextState;

    private Truck truck;
    private Dictionary<Vector2Int, TileObject> TileObjectDic;
    private Dictionary<Vector2Int, RoadTile> RoadDic;
    private Vector2Int endPos;
    private Vector2Int startPos;

    public bool gameClear = false;

    private List<RoadTile> roadPathList = new List<RoadTile>();

    private bool generateAnimation = true;

    public Dictionary<Vector2Int, TileIndicatorData> IndicatorDataDic = new Dictionary<Vector2Int, TileIndicatorData>();

    /// <summary>
    /// Set only when no run already holds it and cleared only by the instance that set it, so a run
    /// started inside another run does not take it over.
    /// </summary>
    private static GameLogic currentLogic;
    public static GameLogic CurrentLogic { get { return currentLogic; } }

    /// <summary>
    /// Counts Move calls in one run; past 1000 the run goes to the end check, which stops endless
    /// loops on cyclic roads.
    /// </summary>
    private int count = 0;
    /// <summary>
    /// GameSolver passes AddAction false to simulate without queuing animations.
    /// </summary>
    public void Rungame(Truck truck, Dictionary<Vector2Int, TileObject> TileObjects, Dictionary<Vector2Int, RoadTile> RoadList, Vector2Int EndPos, bool AddAction = true)
    {
        this.truck = truck;
        this.TileObjectDic = TileObjects;
        this.RoadDic = RoadList;
        this.endPos = EndPos;
        this.startPos = truck.Pos;
        IndicatorDataDic.Clear();
        generateAnimation = AddAction;
        TruckWrongPos = false;
        DestNotFull = false;
        count = 0;
        if (CurrentLogic == null)
            currentLogic = this;
        // The run moves the truck and changes tile objects through Interact; nothing here restores
        // them, so repeated runs need the caller to reset state first.
        Rungame();
        if (CurrentLogic == this)
            currentLogic = null;
    }

    private void Rungame()
    {
        gameClear = false;
        currentState = TruckState.TruckTileInteract;
        roadPathList.Clear();
        // Stops on GameStop or on None, which means a handler left nextState unset; ChangeState
        // logs that case.
        while (currentState != TruckState.GameStop && currentState != TruckState.None)
        {
            nextState = TruckState.None;
            StartState();
            ChangeState(nextState);
        }
    }

    /// <summary>
    /// The normal order is TruckTileInteract, SourceInteract, EtcBfDestInteract, DestInteract,
    /// EtcInteract, Move, and then back to TruckTileInteract.
    /// </summary>
    public void StartState()
    {
        switch (currentState)
        {
            case TruckState.Move: Move(); break;
            case TruckState.PrevTruckTileInteract: PrevTruckTileInteract(); break;
            case TruckState.TruckTileInteract: TruckTileInteract(); break;
            case TruckState.SourceInteract: SourceInteract(); break;
            case TruckState.EtcBfDestInteract: TileObjectInteract(InteractType.EtcBfDest); break;
            case TruckState.DestInteract: TileObjectInteract(InteractType.Destination); break;
            case TruckState.EtcInteract: TileObjectInteract(InteractType.Etc); break;
            case TruckState.GameEndCheck: GameEndCheck(); break;
            case TruckState.GameStop: break;
        }
    }

    public void ChangeState(TruckState state)
    {
        if (state == TruckState.None)
            Debug.LogError("nextState not changed");
        currentState = state;
    }

    public void Move()
    {
        ++count;
        if (count > 1000)
        {
            nextState = TruckState.GameEndCheck;
            return;
        }
        IMovableTile nowTile;
        IMovableTile nextTile = null;

        // Reaching endPos ends the run before any lookup, so the end tile is never added to
        // roadPathList.
        Vector2Int nowPos = truck.Pos;

        //목적지인 경우
        if (nowPos == endPos)
        {
            nextState = TruckState.GameEndCheck;
            return;
        }


        //Truck 현재위치의 Tile Get
        if (RoadDic.ContainsKey(nowPos))
        {
            nowTile = RoadDic[nowPos];
            // The start tile is left out, so the list holds only roads entered after the start.
            if (nowPos != startPos) roadPathList.Add(nowTile as RoadTile);
        }
        else if (TileObjectDic.ContainsKey(nowPos))
        {
            nowTile = TileObjectDic[nowPos];
        }
        else
        {
            // The truck is on neither map and not at endPos, so the end check will fail on
            // TruckWrongPos.
            nextState = TruckState.GameEndCheck;
            return;
        }

        //go To gameEnd when gotoable tile is not there
        IMovableTile prevTile = null;
        // The previous tile is looked up in tile objects first, the reverse of the current-tile
        // lookup. A position in both dictionaries therefore resolves differently here.
        if (TileObjectDic.ContainsKey(truck.PrevPos))
        {
            prevTile = TileObjectDic[truck.PrevPos];
        }
        else if (RoadDic.ContainsKey(truck.PrevPos))
        {
            prevTile = RoadDic[truck.PrevPos];
        }


        // With no tile at PrevPos, for example on the first move, the entry check is skipped.
        if (prevTile != null && !nowTile.CanGoFrom(prevTile))
        {
            nextState = TruckState.GameEndCheck;
            return;
        }

        // Both calls take the side the truck entered from, so a tile's exit is chosen by how the
        // truck arrived.
        RoadDirection nextDir = nowTile.GetNextDirectionComeFrom(truck.PrevDir.Opposite());
        Vector2Int nextPos = nowTile.GetNextPosComeFrom(truck.PrevDir.Opposite());

        if (RoadDic.ContainsKey(nextPos))
        {
            nextTile = RoadDic[nextPos];
        }
        else if (TileObjectDic.ContainsKey(nextPos))
        {
            nextTile = TileObjectDic[nextPos];
        }
        
        // A landing tile can only be reached straight from a trampoline; any other approach ends
        // the run.
        if (nextTile is TrampolineLanding && !(nowTile is TrampolineTile))
        {

            nextState = TruckState.GameEndCheck;
            
            return;
        }

        // Marks an underpass pair as Dest and Source before the dead-end check, so the marks are
        // set even if the move is then refused.
        if (nowTile is UnderpassTile nowUT)
        {
            if (nextTile is UnderpassTile outUT)
            {
                nowUT.usageType = UnderpassTileBehaviour.UsageType.Dest;
                outUT.usageType = UnderpassTileBehaviour.UsageType.Source;
            }
        }


        if (nextDir == RoadDirection.None)
        {
            nextState = TruckState.GameEndCheck;
            return;
        }


        // PrevPos must take the old Pos before Pos is overwritten, because the next Move reads it
        // to find prevTile.
        truck.PrevPos = truck.Pos;
        truck.Pos = nextPos;
        truck.PrevDir = nextDir;

        nextState = TruckState.TruckTileInteract;
        if (generateAnimation)
        {
            RoadDirection endDir = RoadDirection.None;
            // The truck has already moved; only the animation is skipped when nothing is known at
            // the new position.
            if (nextTile == null) return;
            
            // Underpass to underpass is shown as a tunnel action plus a teleport, with no move
            // actions.
            if (nowTile is UnderpassTile && nextTile is UnderpassTile)
            {
                GameAction ga_in = new GameAction_TruckTunnel(truck, false);
                GamePlayer.Instance.AddAction(ga_in);
                GameAction ga_tp = new GameAction_TruckTeleport(truck, nextPos);
                GamePlayer.Instance.AddAction(ga_tp);
                return;
            }

            if (nowTile is TrampolineTile)
            {
                GameAction ga_tp = new GameAction_TruckTrampoline(truck, nextPos);
                GamePlayer.Instance.AddAction(ga_tp);
                return;
            }

            // The tunnel action for entering an underpass is queued before the move into it.
            if (nextTile is UnderpassTile)
            {
                GameAction ga_out = new GameAction_TruckTunnel(truck, true);
                GamePlayer.Instance.AddAction(ga_out);
            }
            
            GameAction ga_inMove = new GameAction_TruckMove(truck, nextDir);
            GamePlayer.Instance.AddAction(ga_inMove);
            // Looks ahead to nextTile's exit so a second move can be queued. If that exit is None,
            // only the move into the tile is shown.
            if (nextTile != null) endDir = nextTile.GetNextDirectionComeFrom(nextDir.Opposite());
            if (endDir != RoadDirection.None)
            {
                GameAction ga_outMove = new GameAction_TruckMove(truck, endDir);
                GamePlayer.Instance.AddAction(ga_outMove);
            }
        }
    }

    /// <summary>
    /// Lets a PassTruck object on the tile just left react after the truck has moved off it.
    /// </summary>
    public void PrevTruckTileInteract()
    {
        TileObject tile;
        TileObjectDic.TryGetValue(truck.PrevPos, out tile);
        if (tile != null)
        {
            if (tile.InteractType == InteractType.PassTruck && tile.Interactable(truck))
            {
                InteractTile(tile, RoadDirection.None);
            }
        }

        nextState = TruckState.TruckTileInteract;
    }

    public void TruckTileInteract()
    {
        TileObject tile;
        TileObjectDic.TryGetValue(truck.Pos, out tile);
        if(tile != null)
        {
            if (tile.InteractType == InteractType.OverTruck && tile.Interactable(truck))
            {
                Vector2Int startPos = truck.Pos;
                InteractTile(tile, RoadDirection.None);
                // An OverTruck object that moved the truck sends the state back to interact at the
                // new position, which skips the neighbour interactions at the old one.
                if (truck.Pos != startPos)
                {
                    nextState = TruckState.TruckTileInteract;
                    return;
                }
            }
                
            // Objects that forbid other interactions while the truck is on them send it straight
            // to Move.
            if (!tile.AllowInteractOtherOn)
            {
                nextState = TruckState.Move;
                return;
            }
        }

        nextState = TruckState.SourceInteract;
    }

    public void SourceInteract()
    {
        List<TileObject> tiles = GetTruckAdjoinTileObjects(InteractType.Source);
        tiles = tiles.Where(a => { return a.Interactable(truck); }).ToList();
        // A source is used only when exactly one adjacent source can interact; none or several
        // means no source acts. All of them were already marked failed by the scan.
        if (tiles.Count != 1)
        {
            nextState = TruckState.EtcBfDestInteract;
            return;
        }
        TileObject tile = tiles[0];

        if (tile != null)
        {
            if (tile.Interactable(truck))
            {
                RoadDirection dir = tile.Pos.GetDirectionPosTo(truck.Pos);
                AddIndicatorSuccessList(tile.Pos, dir);
                InteractTile(tile, dir);
            }
        }

        nextState = TruckState.EtcBfDestInteract;
    }


    private List<TileObject> GetTruckAdjoinTileObjects(InteractType interactType)
    {
        // Turns with GetRight from the side the truck came in from until it returns to that side.
        // Each matching neighbour is marked failed first; a later success removes the mark.
        RoadDirection startDir = truck.PrevDir.Opposite();
        RoadDirection dir = startDir;

        List<TileObject> result = new List<TileObject>();
        do
        {
            TileObject tileObject;
            if (TileObjectDic.TryGetValue(truck.Pos + dir.ToVector2Int(), out tileObject) && tileObject.InteractType == interactType)
            {
                result.Add(tileObject);
                AddIndicatorFailList(tileObject.Pos, dir.Opposite());
            }
            dir = dir.GetRight();
        } while (startDir != dir);
        return result;
    }

    private void AddIndicatorFailList(Vector2Int pos, RoadDirection dir)
    {
        var data = GetIndicatorData(pos);
        if (!data.FailList.Contains(dir))
            data.FailList.Add(dir);
    }
    /// <summary>
    /// Success overrides an earlier fail for the same direction, and neither list takes duplicates.
    /// </summary>
    private void AddIndicatorSuccessList(Vector2Int pos, RoadDirection dir)
    {
        var data = GetIndicatorData(pos);
        data.FailList.Remove(dir);
        if (!data.SuccessList.Contains(dir))
            data.SuccessList.Add(dir);
    }

    /// <summary>
    /// Creates indicator data lazily, one per position.
    /// </summary>
    private TileIndicatorData GetIndicatorData(Vector2Int pos)
    {
        TileIndicatorData data;
        if (IndicatorDataDic.ContainsKey(pos))
        {
            data = IndicatorDataDic[pos];
        }
        else
        {
            data = new TileIndicatorData(pos);
            IndicatorDataDic.Add(pos, data);
        }
        return data;
    }

    public void TileObjectInteract(InteractType interactType)
    {
        List<TileObject> tileList = GetTruckAdjoinTileObjects(interactType);
        // Unlike sources, every adjacent object of this type that can interact does so, in scan
        // order.
        for (int i = 0; i < tileList.Count; i++)
        {
            TileObject tile = tileList[i];
            
            if (tile.Interactable(truck))
            {
                RoadDirection dir = tile.Pos.GetDirectionPosTo(truck.Pos);
                AddIndicatorSuccessList(tile.Pos, dir);
                InteractTile(tile, dir);
            }
        }
        // Chains the three neighbour phases; any other type is an error and stops the run.
        switch (interactType)
        {
            case InteractType.EtcBfDest:
                nextState = TruckState.DestInteract;
                break;
            case InteractType.Destination:
                nextState = TruckState.EtcInteract;
                break;
            case InteractType.Etc:
                nextState = TruckState.Move;
                break;
            default:
                Debug.LogError("You should not come here");
                nextState = TruckState.GameStop;
                break;
        }
    }
    private void InteractTile(TileObject tile, RoadDirection indicatorDir)
    {
        // Interaction happens before the snapshots, so the action receives post-interaction
        // amounts and types.
        tile.Interact(truck);

        ActionInfo truck_info = default(ActionInfo);
        truck_info.Amount = truck.WaterHolder.Amount;
        truck_info.WaterType = truck.WaterHolder.WaterType;
        ActionInfo tile_info = default(ActionInfo);
        tile_info.Amount = tile.Amount;
        tile_info.WaterType = tile.WaterType;

        if(generateAnimation)
        {
            GameAction ga = GameAction.MakeTileInteractAction(tile.ObjectType, truck, truck_info, tile, tile_info, indicatorDir);
            // A null action means that object type has nothing to play.
            if (ga == null) return;
            GamePlayer.Instance.AddAction(ga);
        }
    }

    /// <summary>
    /// Returns true whenever an object exists at pos, even if Actuate produced no action.
    /// </summary>
    public bool ActuateTileObject(Vector2Int pos)
    {
        if (TileObjectDic.ContainsKey(pos))
        {
            GameAction ga = TileObjectDic[pos].Actuate();

            if (generateAnimation && ga != null)
            {
                GamePlayer.Instance.AddAction(ga);
            }
            return true;
        }
        return false;
    }

    public void GameEndCheck()
    {
        // Stops at the first WaterDestination below its Require. A board without destinations only
        // needs the truck position.
        List<TileObject> list = new List<TileObject>(TileObjectDic.Values);
        DestNotFull = false;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] is WaterDestination)
            {
                WaterDestination water = list[i] as WaterDestination;
                if (water.Require > water.Amount)
                {
                    DestNotFull = true;
                    break;
                }
            }
        }
        // Success needs the truck exactly on endPos and no short destination; these flags stay
        // readable after the run.
        TruckWrongPos = truck.Pos != endPos;
        if (TruckWrongPos || DestNotFull)
        {
            GameFail();
        }
        else
        {
            GameSuccess();
        }
    }

    public bool TruckWrongPos { private set; get; } = false;
    public bool DestNotFull { private set; get; } = false;

    private void GameFail()
    {
        gameClear = false;
        nextState = TruckState.GameStop;
    }

    private void GameSuccess()
    {
        gameClear = true;
        nextState = TruckState.GameStop;
    }


    public bool IsEmpty(Vector2Int pos)
    {
        // The truck's own cell counts as occupied even when no tile is there.
        return truck.Pos != pos && !TileObjectDic.ContainsKey(pos) && !RoadDic.ContainsKey(pos);
    }

    public void ChangeObjectPos(TileObject obj, Vector2Int oldPos, Vector2Int newPos)
    {
        TileObjectDic.Remove(oldPos);
        // Dictionary.Add throws if newPos is already occupied; the object's own position is not
        // changed here.
        TileObjectDic.Add(newPos, obj);
    }


}
