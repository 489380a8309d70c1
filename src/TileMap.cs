/*
 * Keeps the state of one puzzle grid: base tiles by cell, the objects placed on them, drawn, fixed
 * and hint roads, the start and end points with their outer tiles, and the truck. InitTiles has to
 * run before anything that reads the outer tiles or the truck, because those fields start null.
 * DrawRoad links adjacent cells by creating roads where needed and calling TryConnect on both
 * sides. RunGame and CanBeCleared hand the dictionaries to GameLogic and reset object state around
 * the run. The editor paths resize the grid, swap water and land tiles and write everything into a
 * MapSerializer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using DG.Tweening;

public class TileMap
{
    /// <summary>
    /// Base tiles keyed by cell. The outer tiles are kept apart from this dictionary unless
    /// AddOuterTileIntoTiles adds them.
    /// </summary>
    Dictionary<Vector2Int, TileScript> tiles;
    /// <summary>
    /// Placed objects keyed by cell. MakeFixedRoad skips any cell found here, and GetMovableTileAt
    /// checks roads before these.
    /// </summary>
    Dictionary<Vector2Int, TileObject> tileObjects;
    Dictionary<Vector2Int, RoadTile> roads;
    /// <summary>
    /// Hint roads by cell, kept so ReGenerateHintRoads can rebuild them after the road objects are
    /// destroyed.
    /// </summary>
    Dictionary<Vector2Int, SolutionRoad> hintRoads;
    /// <summary>
    /// Set only through SetSolutionRoads. CanBeCleared returns false while it is null.
    /// </summary>
    List<SolutionRoad> solutionRoads;

    public Dictionary<Vector2Int, TileScript> Tiles { get => tiles; }

    // 게임 초기화 시 사용하는 시작 및 끝 지점
    Vector2Int startPos;
    Vector2Int endPos;

    TileScript startOuterTile;
    TileScript endOuterTile;

    /// <summary>
    /// These throw a NullReferenceException before InitTiles and after DestroyAllTiles, which nulls
    /// both outer tiles.
    /// </summary>
    public Vector2Int StartOuterTilePos { get => startOuterTile.Pos; }
    public Vector2Int EndOuterTilePos { get => endOuterTile.Pos; }

    public Truck truck { get; private set; }

    public int width;
    public int height;

    public TileMap()
    {
        tiles = new Dictionary<Vector2Int, TileScript>();
        tileObjects = new Dictionary<Vector2Int, TileObject>();
        roads = new Dictionary<Vector2Int, RoadTile>();
        hintRoads = new Dictionary<Vector2Int, SolutionRoad>();
    }

    public void InitTiles(MapInfoBase info)
    {
        InitTiles(info.MapWidth, info.MapHeight, info.Tiles, info.StartPos, info.EndPos, info.TruckSize);
    }
    public void InitTiles(int width, int height, List<TileInfo> tileInfos, Vector2Int start, Vector2Int end, int truckSize = 1)
    {
        this.width = width;
        this.height = height;

        // The dictionary from MapGenerator replaces the one built in the constructor.
        tiles = MapGenerator.GenerateTiles(width, height, tileInfos);

        startPos = start;
        endPos = end;

        startOuterTile = MapGenerator.GenerateOuterTile(startPos, width, height);
        endOuterTile = MapGenerator.GenerateOuterTile(endPos, width, height);

        truck = MapGenerator.GenerateTruck(startOuterTile, truckSize, width, height);
    }

    /// <summary>
    /// Dictionary.Add throws on a key that is already present. Calling this twice, or with both
    /// outer tiles at the same position, fails.
    /// </summary>
    public void AddOuterTileIntoTiles()
    {
        tiles.Add(startOuterTile.Pos, startOuterTile);
        tiles.Add(endOuterTile.Pos, endOuterTile);
    }

    public void InitTileObjects(List<TileObjectInfo> tileObjInfos, bool addToTiles = true)
    {
        foreach (var info in tileObjInfos)
        {
            // AddNewTileObject keys and places each object by info.Pos.
            AddNewTileObject(info, info.Pos, addToTiles);
        }
    }

    /// <summary>
    /// Marks every grid cell from (0,0) to (width-1, height-1), plus the start outer tile, for
    /// editor use. The end outer tile only has clicking disabled and gets no EditorTileScript. A
    /// missing cell throws KeyNotFoundException.
    /// </summary>
    public void SetTilesForEditor()
    {
        Vector2Int pos = new();
        for (int i = 0; i < height; i++)
        {
            for (int k = 0; k < width; k++)
            {
                pos.x = k;
                pos.y = i;
                SetTileForEditor(tiles[pos]);
            }
        }
        SetTileForEditor(startOuterTile);
        endOuterTile.enableClickForEditor = false;
    }

    void SetTileForEditor(TileScript tile)
    {
        tile.enableClickForEditor = false;
        tile.gameObject.AddComponent<EditorTileScript>();
    }

    #region TilesControll

    public void RemoveAllTileObjects()
    {
        // Removes the first entry Count times rather than enumerating the dictionary directly.
        // RemoveTileObject removes from tileObjects, and changing a dictionary while enumerating
        // it throws.
        foreach (int _ in Enumerable.Range(0, tileObjects.Count))
        {
            RemoveTileObject(tileObjects.First().Value);
        }
        roads.Clear();
        hintRoads.Clear();
    }

    public void RemoveTileObjectAtIfExists(Vector2Int pos)
    {
        if (tileObjects.TryGetValue(pos, out TileObject tileObject))
        {
            RemoveTileObject(tileObject);
        }
    }

    public void DestroyAllTiles()
    {
        RemoveAllTileObjects();
        foreach (var tileScript in tiles.Values)
        {
            GameObject.Destroy(tileScript.gameObject);
        }
        tiles.Clear();
        // The null-conditional covers a truck that was never generated.
        if (truck?.Behaviour != null)
            GameObject.Destroy(truck.Behaviour.gameObject);

        if (startOuterTile != null)
            GameObject.Destroy(startOuterTile.gameObject);
        if (endOuterTile != null)
            GameObject.Destroy(endOuterTile.gameObject);

        startOuterTile = null;
        endOuterTile = null;
        truck = null;
    }

    /// <summary>
    /// Clears the tile's links before destroying the object's GameObject. tiles[tile.Pos] must
    /// still exist, so callers remove the object before its tile.
    /// </summary>
    void RemoveTileObject(TileObject tile)
    {
        tiles[tile.Pos].TileObject = null;
        tiles[tile.Pos].ObjectBehaviour = null;
        tileObjects.Remove(tile.Pos);
        GameObject.Destroy(tile.Behaviour.gameObject);
    }

    public void ResetBehaviourComplete()
    {
        foreach (var tileObject in tileObjects.Values)
            tileObject.Behaviour.OffCompleteAnim();
    }

    public void ResetObjectState()
    {
        // 이동 가능한 타일의 위치를 원래 위치값으로 되돌리기
        var movableObjs = tileObjects.Values.Where(v => v is IMovableObject).ToList();
        // All movable objects are taken out before any is re-added. If two movables swapped cells,
        // for example A at (1,1) with origin (2,2) and B at (2,2) with origin (1,1), adding one at
        // a time would hit a duplicate key.
        foreach (var obj in movableObjs)
            tileObjects.Remove(obj.Pos);
        foreach (var obj in movableObjs)
        {
            tileObjects.Add(((IMovableObject)obj).GetOriginalPosition(), obj);
        }
        foreach (var tile in tileObjects.Values)
        {
            tile.ResetTileObject();

        }
        // Touch bounds and the truck are reset here too, so every caller gets a fully reset board.
        DecreaseAllTileTouchBounds();
        truck.ResetState();
    }
    
    /// <summary>
    /// Destroys every road GameObject, including fixed and hint roads, and disconnects all objects.
    /// Only the fixed start and end roads are then rebuilt.
    /// </summary>
    public void ResetRoads()
    {
        foreach (var road in roads.Values)
        {
            GameObject.Destroy(road.Behaviour.gameObject);
        }
        foreach (var tileObject in tileObjects.Values)
        {
            tileObject.DisconnectAll();
        }

        roads.Clear();
        GenerateStartEndRoad();
    }

    public void RepositionAllObjects()
    {
        foreach (var tile in tiles.Values)
        {
            // Tile world positions depend on width and height, so every tile moves after a resize.
            tile.transform.position = MapGenerator.CalculateTileWorldPos(tile.Pos, width, height);
        }
        // The start is clamped first. The end then avoids the start's already updated position.
        RepositionOuterTile(startOuterTile, ref startPos, endPos);
        RepositionOuterTile(endOuterTile, ref endPos, startPos);

        // The truck goes back to the start cell, which may have been clamped.
        truck.Pos = startPos;
        truck.ResetState();

    }

    /// <summary>
    /// Clamps pos, a reference to startPos or endPos, into the grid. If the result lies strictly
    /// inside, it is pushed onto an edge so that an outer tile fits beside it. Example with width 5
    /// and height 4: (7,2) clamps to (4,2), which is already on an edge. (2,1) is interior and
    /// moves to (4,1), unless the opposite point sits at (4,y=1); in that case it moves to (2,3).
    /// </summary>
    void RepositionOuterTile(TileScript tile, ref Vector2Int pos, Vector2Int oppositePos)
    {
        // width 이상이 되면 width - 1 height 이상이 되면 heigt - 1
        pos.x = Mathf.Clamp(pos.x, 0, width - 1);
        pos.y = Mathf.Clamp(pos.y, 0, height - 1);

        // 가장자리가 아닌 경우
        if ((0 < pos.x && pos.x < width - 1)
            && (0 < pos.y && pos.y < height - 1))
        {
            // 반대 위치랑 같은 위치는 피하기
            if (oppositePos.x == width - 1 && oppositePos.y == pos.y)
            {
                pos.y = height - 1;
            }
            else
            {
                pos.x = width - 1;
            }
        }
        Vector2Int outerPos = MapGenerator.GetOuterTilePos(pos, width, height);
        tile.Pos = outerPos;
        tile.transform.position = MapGenerator.CalculateTileWorldPos(outerPos, width, height);
    }

    #endregion

    #region Road

    /// <summary>
    /// Puts fixed roads on both outer tiles, with directions taken from the inner-to-outer
    /// direction and its opposite. It then adds a road on the start and end cells when they hold
    /// neither an object nor a road.
    /// </summary>
    public void GenerateStartEndRoad()
    {
        /*
         디폴트로 길을 만들어서 연결한다
         TryConnect 메서드를 사용 후에는 목적점과 시작점에 TryFixConnect 메서드를 사용해야 한다

         isStartRoad 는 start 포인트와 방향으로 유니티 텍스쳐를 설정해 주기 위해서 만들었다
        */


        // start
        var startToOutDir = RoadDirectionExtension.GetDirectionPosTo(startPos, startOuterTile.Pos);
        MakeFixedRoad(startOuterTile.Pos, startToOutDir,
            startToOutDir.Opposite(), true);


        // end
        var endToOutDir = RoadDirectionExtension.GetDirectionPosTo(endPos, endOuterTile.Pos);
        MakeFixedRoad(endOuterTile.Pos, endToOutDir,
            endToOutDir.Opposite(), false, true);


        // start 와 end 에 다리가 이미 있거나, 길이 있는 경우에는 패스해도 괜찮음.
        if (!tileObjects.ContainsKey(startPos) && !roads.ContainsKey(startPos))
        {
            var startRoad = MakeFixedRoad(startPos, RoadDirection.None, RoadDirection.None, false, false);    // start 타일에 길이 없는 경우 길을 만들어서 시작
            startRoad.FixedDirFrom = RoadDirectionExtension.GetDirectionPosTo(startRoad.Pos, startOuterTile.Pos);    // startRoad 가 out tile (if startOuterTile == start , end) 을 향하도록 함
            // FixedDirFrom changes after MakeFixedRoad has already fired the change event, so the
            // event is fired again to apply it.
            startRoad.InvokeChangeRoadDel();

        }
        if (!tileObjects.ContainsKey(endPos) && !roads.ContainsKey(endPos))
        {
            var endRoad = MakeFixedRoad(endPos, RoadDirection.None, RoadDirection.None, false, false);      // end 타일에 길이 없는 경우 길을 만들어서 시작
            endRoad.FixedDirFrom = RoadDirectionExtension.GetDirectionPosTo(endRoad.Pos, endOuterTile.Pos);    // endRoad 가 out tile (if startOuterTile == start , end) 을 향하도록 함
            endRoad.InvokeChangeRoadDel();
        }
    }

    /// <summary>
    /// Places a hint road at pos with fixed from and to directions, then links it with whatever
    /// lies one step in each direction. An existing road or object is connected and pinned; an
    /// empty cell gets a new fixed road. lastRoad is the road newly made on the to side, or null
    /// when that side already held a tile.
    /// </summary>
    void MakeFixedRoadNested(Vector2Int pos, RoadDirection from, RoadDirection to, out RoadTile lastRoad)
    {
        var road = MakeFixedRoad(pos, from, to);
        road.IsHintRoad = true;

        var nextToFrom = pos + from.ToVector2Int();
        var nextToTo = pos + to.ToVector2Int();

        var tileFrom = GetMovableTileAt(nextToFrom);
        var tileTo = GetMovableTileAt(nextToTo);

        // from~pos~to 관계로 이어져 있기 때문에 from 과 to 를 먼저 Connect 할 경우
        // from ~ to 로 관계가 걸리게 된다

        // nextFrom 과 Pos 가 연결됨 
        Connect(road, tileFrom, nextToFrom, from.Opposite());
        // nextTo 와 Pos 가 연결됨
        lastRoad = Connect(road, tileTo, nextToTo, to.Opposite());
    }

    RoadTile Connect(IMovableTile dest, IMovableTile source, Vector2Int sourcePos, RoadDirection dir)
    {
        RoadTile lastRoad = null;
        if (source == null)
        {
            lastRoad = MakeFixedRoad(sourcePos, dir, RoadDirection.None);
        }
        else
        {
            // The non-short-circuit & makes both TryConnect calls run even when the first fails.
            // If either side refuses, both links are dropped.
            if (!(dest.TryConnect(source) & source.TryConnect(dest)))
            {
                dest.Disconnect(source);
                source.Disconnect(dest);
            }

            // The neighbour is pinned to dir whether or not the connection held.
            source.TryFixConnect(dir);
        }

        return lastRoad;
    }

    /// <summary>
    /// Returns null for a cell holding an object. Otherwise it reuses the existing road, dropping
    /// its connections, or generates one, then sets both fixed directions and fires the change
    /// event. isStartRoad and isEndRoad matter only for a newly generated road. Generating reads
    /// tiles[pos], so the cell must already be a key in tiles.
    /// </summary>
    RoadTile MakeFixedRoad(Vector2Int pos,
        RoadDirection from, RoadDirection to,
        bool isStartRoad = false, bool isEndRoad = false)
    {
        if (tileObjects.ContainsKey(pos))
        {
            return null;
        }
        bool hasRoad = roads.TryGetValue(pos, out RoadTile road);
        if (!hasRoad)
        {
            road = MapGenerator.GenerateRoadTileObject(pos, tiles[pos], isStartRoad, isEndRoad);
            roads.Add(pos, road);
        }
        else
        {
            road.DisconnectAll();
        }
        road.FixedDirFrom = from;
        road.FixedDirTo = to;

        road.InvokeChangeRoadDel();

        return road;
    }

    /// <summary>
    /// Makes a straight road: to is always the opposite of from.
    /// </summary>
    static void SetRoadTileFixedDirs(RoadTile tile, RoadDirection from)
    {
        tile.FixedDirFrom = from;
        tile.FixedDirTo = from.Opposite();
        tile.InvokeChangeRoadDel();
    }

    public RoadTile GetRoadAt(Vector2Int pos)
    {
        if (roads.TryGetValue(pos, out RoadTile road))
        {
            return road;
        }
        return null;
    }

    /// <summary>
    /// Follows teleports. Each teleport gives the next position for dir, and the lookup repeats
    /// there until it reaches a non-teleport tile or an empty cell.
    /// </summary>
    public IMovableTile GetDestTileAt(Vector2Int pos, RoadDirection dir = RoadDirection.None)
    {
        var tile = GetMovableTileAt(pos);
        if (tile is TeleportableObject teleport)
        {
            var destPos = teleport.GetNextDestPosition(dir);
            return GetDestTileAt(destPos, dir);
        }
        return tile;
    }

    // 도로이거나, Object 타일일 수 밖에 없음, 연결을 확인하기 위해서 사용
    public IMovableTile GetMovableTileAt(Vector2Int pos)
    {
        // Roads are checked first, so a cell holding both a road and an object returns the road.
        if (roads.TryGetValue(pos, out RoadTile road))
        {
            return road;
        }
        if (tileObjects.TryGetValue(pos, out TileObject tileObject))
        {
            return tileObject;
        }
        return null;
    }

    #endregion

    #region 정보 제공

    /// <summary>
    /// Throws KeyNotFoundException for a cell without a tile; TileExistsAt checks first.
    /// </summary>
    public TileScript GetTileAt(Vector2Int pos)
    {
        return tiles[pos];
    }

    public Vector3 GetTilePosAt(Vector2Int pos)
    {
        return tiles[pos].transform.position;
    }

    public bool TileExistsAt(Vector2Int pos)
    {
        return tiles.ContainsKey(pos);
    }

    public bool TileObjectExistsAt(Vector2Int pos)
    {
        return tileObjects.ContainsKey(pos);
    }

    /// <summary>
    /// Only the field changes here. Outer tiles and fixed roads are rebuilt by RepositionAllObjects
    /// and GenerateStartEndRoad.
    /// </summary>
    public void SetStartPos(Vector2Int pos)
    {
        startPos = pos;
    }

    public void SetEndPos(Vector2Int pos)
    {
        endPos = pos;
    }

    /// <summary>
    /// True for the start and end cells themselves, not for their outer tiles.
    /// </summary>
    public bool IsEndPoint(Vector2Int pos)
    {
        return pos == startPos || pos == endPos;
    }

    public bool IsOuterTile(Vector2Int pos)
    {
        return pos == StartOuterTilePos || pos == EndOuterTilePos;
    }

    public bool TryGetUnderpassTileAt(Vector2Int pos, out UnderpassTile tunnel)
    {
        tunnel = null;
        if (!tileObjects.TryGetValue(pos, out var tileObject)) return false;
        if (tileObject is not UnderpassTile underpassTile) return false;

        tunnel = underpassTile;
        return true;
    }


    // end point 사이에 IMovableTile 가 없는 경우는 없기 때문에
    // 이 메서드는 Debuggin purpose 가 강함.
    public List<RoadData> GetCurrentUserSolution()
    {
        // Produces one RoadData per entry in roads, fixed and hint roads included.
        return roads.Values
            .Select(road => new RoadData(road))
            .ToList();
    }

    #endregion

    #region 프린트 메서드

    /// <summary>
    /// Records the hint, builds it through MakeHintRoad and returns through anim an action that
    /// plays its appear animation. hintRoads.Add throws if that cell already has a hint.
    /// </summary>
    public void AddHintRoad(SolutionRoad road, bool isLastOne, out Action anim)
    {
        hintRoads.Add(road.pos, road);
        RoadTile lastRoad;
        RoadTileBehaviour hintRoad = MakeHintRoad(road, out lastRoad);
        RoadTileBehaviour roadBehaviour = lastRoad?.Behaviour as RoadTileBehaviour;

        // lastRoad is null when the next cell already held a road or an object. In that case the
        // last-road handling is dropped.
        isLastOne &= roadBehaviour != null;
        if (isLastOne)
        {
            roadBehaviour.HideRoad();
        }


        Action endAct = null;
        hintRoad.ReadyForHintAppear();

        if (isLastOne)
        {
            endAct = () =>
            {
                roadBehaviour.MakeLikeAnimationPlayed();
            };
        }
        anim = () =>
        {
            hintRoad.PlayHintAppearAnim(endAct);
        };
    }

    /// <summary>
    /// Rebuilds every recorded hint road already in its finished state, with its beacon forced on
    /// and no appear animation.
    /// </summary>
    public void ReGenerateHintRoads()
    {
        foreach (var hintRoad in hintRoads.Values)
        {
            var behaviour = MakeHintRoad(hintRoad, out var _);
            behaviour.MakeLikeAnimationPlayed();
            behaviour.SetBeaconActiveForce();
        }
    }

    /// <summary>
    /// The behaviour is cast directly to RoadTileBehaviour. Any other behaviour type throws
    /// InvalidCastException.
    /// </summary>
    RoadTileBehaviour MakeHintRoad(SolutionRoad road, out RoadTile lastRoad)
    {
        MakeFixedRoadNested(road.pos, road.dirFrom, road.dirTo, out lastRoad);
        var tileBehaviour = (RoadTileBehaviour)roads[road.pos].Behaviour;
        tileBehaviour.HintOn();
        return tileBehaviour;
    }
    #endregion

    #region 클리어 및 타입 체크
    /// <summary>
    /// Objects are reset before the board goes to GameLogic. addAction is passed through unchanged.
    /// </summary>
    public void RunGame(GameLogic logic, bool addAction = true)
    {
        ResetObjectState();
        logic.Rungame(truck, tileObjects, roads, endOuterTile.Pos, addAction);
    }


    /// <summary>
    /// Cycles the truck capacity 1 → 2 → 3 → 1: Max is incremented and wraps to 1 once it exceeds
    /// 3. The truck behaviour and its UI are then rebuilt for the new size.
    /// </summary>
    public void ChangeTruckSizeAndInitUI(WaterUI ui, Canvas canvas)
    {
        truck.WaterHolder.Max++;
        if (truck.WaterHolder.Max > 3)
        {
            truck.WaterHolder.Max = 1;
        }
        truck.Behaviour.Init(truck, startOuterTile);
        truck.Behaviour.InitUI(ui, canvas);
    }

    public void SetSolutionRoads(List<SolutionRoad> roads)
    {
        solutionRoads = roads;
    }

    /// <summary>
    /// Simulates the stored solution instead of the player's roads. The solution is turned into a
    /// road dictionary, and straight fixed roads for both outer tiles are added. Cells holding
    /// objects are removed, and GameLogic runs on the result. The returned value is its gameClear
    /// flag.
    /// </summary>
    public bool CanBeCleared()
    {
        if (solutionRoads == null)
        {
            return false;
        }

        // 현 맵의 웨이포인트 리스트 만들기
        Dictionary<Vector2Int, RoadTile> solutionMap = MapGenerator.MakeSolutionToRoadDic(solutionRoads);


        // start 와 end 별도로 추가
        var startRoad = MapGenerator.GenerateRoadTileObject(startOuterTile.Pos, null);
        // These two roads get no base tile and are added only to solutionMap, never to roads.
        var endRoad = MapGenerator.GenerateRoadTileObject(endOuterTile.Pos, null);

        var startDir = RoadDirectionExtension.GetDirectionPosTo(startPos, startOuterTile.Pos);
        var endDir = RoadDirectionExtension.GetDirectionPosTo(endPos, endOuterTile.Pos);

        SetRoadTileFixedDirs(startRoad, startDir);
        SetRoadTileFixedDirs(endRoad, endDir);


        // Add throws if the solution already has a road at an outer tile position.
        solutionMap.Add(startRoad.Pos, startRoad);
        solutionMap.Add(endRoad.Pos, endRoad);


        // Objects are passed to GameLogic in their own dictionary. Removing their cells here
        // leaves each cell in only one of the two.
        foreach (var pos in tileObjects.Keys)
        {
            // solution 도 상관 없는거 지워 버림
            solutionMap.Remove(pos);
        }

        GameLogic gameLogic = new GameLogic();
        // addAction = false runs the logic on the solution's roads as a check only; truck and
        // objects are then reset so the visible state is unchanged.
        ResetObjectState();
        gameLogic.Rungame(truck, tileObjects, solutionMap, endOuterTile.Pos, false);
        var result = gameLogic.gameClear;

        // 다시 원복
        truck.ResetState();
        foreach (var t in tileObjects.Values)
        {
            t.ResetTileObject();
        }
        return result;
    }
    #endregion

    #region Scale
    /// <summary>
    /// Clamps the new width to 1..max-1, adds or removes whole columns between the old and new
    /// width, then repositions everything. Example: width 4, max 6, dx +3 gives 5, so column 4 is
    /// added in every row. dx -5 gives 1, so columns 1 to 3 are removed together with their
    /// objects.
    /// </summary>
    public void ScaleWidth(int dx, int max, bool forEditor = true)
    {
        int prev = width;
        int next = Mathf.Clamp(width + dx, 1, max - 1);

        // delete OutOfIndexes
        if (prev < next)
        {
            for (int i = prev; i < next; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    // New tiles get world positions computed with the old width.
                    // RepositionAllObjects corrects them once width is updated.
                    AddNewTile(new Vector2Int(i, j), forEditor);
                }
            }
        }
        if (next < prev)
        {
            for (int i = next; i < prev; i++)
            {
                for (int j = 0; j < height; j++)
                {
                    RemoveTile(new Vector2Int(i, j));
                }
            }
        }

        width = next;
        RepositionAllObjects();
    }

    /// <summary>
    /// Works like ScaleWidth but for rows: the height is clamped to 1..max-1, and rows are added or
    /// removed across the full current width.
    /// </summary>
    public void ScaleHeight(int dy, int max, bool forEditor = true)
    {
        int prev = height;
        int next = Mathf.Clamp(height + dy, 1, max - 1);

        if (prev < next)
        {
            for (int i = prev; i < next; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    AddNewTile(new Vector2Int(j, i), forEditor);
                }
            }
        }
        if (next < prev)
        {
            for (int i = next; i < prev; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    RemoveTile(new Vector2Int(j, i));
                }
            }
        }

        // delete OutOfIndexes
        height = next;
        RepositionAllObjects();
    }


    /// <summary>
    /// Swaps the tile at pos between water and land. Any object there is then rebuilt from its own
    /// info so that it attaches to the new tile. tileObjRemoved tells the caller an object was
    /// recreated.
    /// </summary>
    public void ReplaceTileIfIsTileWater(Vector2Int pos, bool forEditor, out bool tileObjRemoved)
    {
        // Water 타일의 경우 WaterPos 에 존재하므로 따로 취급 해줘서 넣어 줘야 한다

        bool isTileWater = tiles[pos] is TileWater;

        // The tile is recreated in place as the other kind: water becomes land and land water.
        RemoveTileOnly(pos);

        AddNewTile(pos, forEditor, !isTileWater);

        tileObjRemoved = false; // 외부에서 판정을 위해 변경

        // The object is removed only after the new tile exists, because RemoveTileObject writes to
        // tiles[pos].
        if (tileObjects.TryGetValue(pos, out var tileObj))
        {
            var info = tileObj.GenerateInfo();
            RemoveTileObject(tileObj);
            AddNewTileObject(info, pos);
            tileObjRemoved = true;
        }
    }

    #endregion

    #region Add Remove Abilities

    /// <summary>
    /// Throws if pos already has a tile. isWaterTile selects the water variant.
    /// </summary>
    TileScript AddNewTile(Vector2Int pos, bool forEditor, bool isWaterTile = false)
    {
        Vector3 worldPos = MapGenerator.CalculateTileWorldPos(pos, width, height);
        var tile = MapGenerator.GenerateTile(worldPos, pos, isWaterTile);
        tiles.Add(pos, tile);

        if (forEditor)
            SetTileForEditor(tile);
        return tile;
    }

    /// <summary>
    /// Keys the object by info.Pos and throws on a duplicate. With addToTiles false, the base tile
    /// is not told about the object.
    /// </summary>
    public TileObject AddNewTileObject(TileObjectInfo info, Vector2Int pos, bool addToTiles = true)
    {
        var tileObject = MapGenerator.GenerateTileObject(info, tiles[info.Pos]);
        tileObjects.Add(info.Pos, tileObject);
        if (addToTiles) tiles[info.Pos].TileObject = tileObject;
        return tileObject;
    }

    /// <summary>
    /// The object goes first because RemoveTileObject still needs the tile in tiles.
    /// </summary>
    void RemoveTile(Vector2Int pos)
    {
        RemoveTileObjectAtIfExists(pos);
        RemoveTileOnly(pos);
    }

    /// <summary>
    /// Objects on the cell are left alone; RemoveTile and ReplaceTileIfIsTileWater handle them.
    /// </summary>
    void RemoveTileOnly(Vector2Int pos)
    {
        var tile = tiles[pos];
        GameObject.Destroy(tile.gameObject);
        tiles.Remove(tile.Pos);
    }

    #endregion

    #region 데이터 저장
    /// <summary>
    /// Clears the serializer's objects, then writes the current objects, each water cell, the size,
    /// start and end, the name, the truck capacity and the solution list, which may be null.
    /// </summary>
    public void PutMapDataIntoMapSerializer(MapSerializer serializer, string stageName)
    {
        serializer.RemoveAllObject();
        foreach (var tileObject in tileObjects.Values)
        {
            serializer.AddTileObject(tileObject.GenerateInfo());
        }
        var waterTiles = tiles.Values.OfType<TileWater>();
        foreach (var water in waterTiles)
        {
            serializer.SetWater(water.Pos);
        }

        serializer.SetWidth(width);
        serializer.SetHeight(height);
        serializer.SetStartPos(startPos);
        serializer.SetEndPos(endPos);

        serializer.SetName(stageName);
        serializer.SetTruckSize(truck.WaterHolder.Max);
        serializer.SetSolution(solutionRoads);
    }
    
    #endregion

    #region 현재 맵에서 Tunnel 재 연결 및 길만들기
    /// <summary>
    /// Links the cells prevPos and pos, which must be adjacent. A missing road is created on either
    /// cell when its tile allows roads; on an object cell the object is connected instead. Both
    /// sides call TryConnect, and a refusal by either undoes both links. A road created on prevPos
    /// stays even if the call later returns false.
    /// </summary>
    public bool DrawRoad(Vector2Int pos, Vector2Int prevPos)
    {
        // 인접하지 않음
        if (!RoadDirectionExtension.IsAdjoin(pos, prevPos))
        {
            return false;
        }

        var prevTile = GetMovableTileAt(prevPos);
        // 아무것도 없으면 경로 만들기, tile 페인트, 없으면 만들고 추가
        if (prevTile == null)
        {
            // tiles[prevPos] throws if prevPos has no tile. pos, by contrast, is checked below.
            if (!tiles[prevPos].CanMakeRoad)
            {
                return false;
            }

            RoadTile prev = MapGenerator.GenerateRoadTileObject(prevPos, tiles[prevPos]);
            roads.Add(prev.Pos, prev);

            prevTile = GetMovableTileAt(prevPos);
        }
        if (!tiles.ContainsKey(pos))
        {
            return false;
        }

        bool result = true;
        if (tileObjects.TryGetValue(pos, out var tile))
        {
            result = tile.TryConnect(prevTile) & prevTile.TryConnect(tile);
            if (!result)
            {
                tile.Disconnect(prevTile);
                prevTile.Disconnect(tile);
            }
        }
        else
        {
            IMovableTile curMovableTile = GetMovableTileAt(pos);
            if (curMovableTile == null)
            {
                if (!tiles[pos].CanMakeRoad)
                {
                    return false;
                }

                RoadTile road = MapGenerator.GenerateRoadTileObject(pos, tiles[pos]);
                roads.Add(road.Pos, road);
                curMovableTile = road;
            }
            result = curMovableTile.TryConnect(prevTile) & prevTile.TryConnect(curMovableTile);
            if (!result)
            {
                curMovableTile.Disconnect(prevTile);
                prevTile.Disconnect(curMovableTile);
            }
        }
        return result;
    }
    
    /// <summary>
    /// None has no direction to show, so nothing plays.
    /// </summary>
    public void ShowIndicatorAnim(Vector2Int pos, RoadDirection dir)
    {
        if (dir == RoadDirection.None)
        {
            return;
        }
        tiles[pos].ShowSuccessIndicatorAnim(dir);
    }

    /// <summary>
    /// GameLogic.Rungame을 실행시켜, success 방향을 타일에 표시합니다.
    /// </summary>
    public void UpdateAllTileIndicators(GameLogic gameLogic)
    {
        // ready all toggle
        foreach (var tile in tiles.Values)
        {
            // Indicators are staged with Ready calls and shown together by ApplyAllIndicator, so
            // every tile is switched off first.
            tile.ReadyOffAllIndicator();
        }

        // Runs without adding actions and fills IndicatorDataDic, which the loops below read.
        RunGame(gameLogic, false);

        foreach (var data in gameLogic.IndicatorDataDic.Values)
        {
            foreach (var successPos in data.SuccessList)
            {
                tiles[data.Pos].ReadyOnIndicator(successPos);
            }
            foreach (var failPos in data.FailList)
            {
            }
        }

        foreach (var tile in tiles.Values)
        {
            tile.ApplyAllIndicator();
        }

        var complete = tileObjects.Values.Where(t => t.IsComplete());
        foreach (var tileObject in tileObjects.Values)
        {
            complete.Contains(tileObject);
            // The behaviour type picks the update: sources pack their Amount, destinations expect
            // their Amount, and underpasses show their usage type.
            if (tileObject.Behaviour is WaterSourceBehaviour source)
            {
                source.ResourcePacking(tileObject.Amount);
            }
            else if (tileObject.Behaviour is WaterDestinationBehaviour destination)
            {
                destination.ResourceWillArrive(tileObject.Amount);
            }
            else if (tileObject.Behaviour is UnderpassTileBehaviour behaviour)
            {
                behaviour.UpdateIndicator((tileObject as UnderpassTile).usageType);
            }

        }
        // Objects are reset again so the indicator run leaves the board unchanged.
        ResetObjectState();
    }
    
    /// <summary>
    /// Looks for a partner tunnel in the direction opposite this tunnel's DirFrom and links both
    /// ends. (-1,-1) means not found, and the tile still receives that value through SetNextPos.
    /// </summary>
    public bool TryReconnectTunnel(UnderpassTile tile)
    {
        Vector2Int nextPos = FindTunnel(tile.DirFrom.Opposite(), tile.Pos);
        tile.SetNextPos(nextPos);
        if (nextPos != new Vector2Int(-1, -1))
        {
            if (TryGetUnderpassTileAt(nextPos, out var anotherTile))
            {
                anotherTile.SetNextPos(tile.Pos);
            }
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// Walks cell by cell from pos in dir while inside the grid. Empty cells, non-underpass objects
    /// and underpasses facing a perpendicular direction are passed over. An underpass whose DirFrom
    /// equals dir is the match, and one facing the opposite way stops the search. Example: starting
    /// at (1,2) and stepping +1 in x on a width-5 grid, cells (2,2), (3,2) and (4,2) are checked
    /// before (-1,-1) is returned.
    /// </summary>
    Vector2Int FindTunnel(RoadDirection dir, Vector2Int pos)
    {
        pos += dir.ToVector2Int();
        while (pos.x >= 0 && pos.x < width && pos.y >= 0 && pos.y < height)
        {
            if (tileObjects.TryGetValue(pos, out TileObject obj))
            {
                if (obj is not UnderpassTile underpassTile)
                {
                    pos += dir.ToVector2Int();
                    continue;
                }
                if (underpassTile.DirFrom == dir)
                {
                    UnityEngine.Debug.Log("Tunnel Find On " + pos);
                    return pos;
                }
                if (underpassTile.DirFrom == dir.Opposite())
                {
                    UnityEngine.Debug.Log("Same Dir tunnel Exist On " + pos);
                    break;
                }
            }
            pos += dir.ToVector2Int();
        }
        return new Vector2Int(-1, -1);
    }
    #endregion

    /// <summary>
    /// Starts the fail highlight on every destination that is not complete. Each destination's
    /// behaviour is cast to WaterDestinationBehaviour.
    /// </summary>
    public void FailHighlightAllFailedDests()
    {
        var failedDests = tileObjects.Values
            .OfType<WaterDestination>()
            .Where(w => !w.IsComplete());

        foreach (var dest in failedDests)
        {
            (dest.Behaviour as WaterDestinationBehaviour).StartFailHighlight();
        }
    }

    /// <summary>
    /// Called by ResetObjectState as part of every reset.
    /// </summary>
    public void DecreaseAllTileTouchBounds()
    {
        foreach (var tile in tiles.Values)
        {
            tile.DecreaseTouchBound();
        }
    }
}
