/*
 * Builds a level's scene objects from data. LoadPrefabs or the LoadPrefabsAsync coroutine caches
 * prefabs in static fields, and each Generate method then instantiates copies of them under
 * GlobalVariables.IngameObjectsParent or a tile's ModelOffset. GenerateTiles lays out the grid
 * first as a dictionary keyed by Vector2Int, and CalculateTileWorldPos centres that grid on the
 * world origin. Tile objects, roads and the truck each get a plain model object plus a
 * MonoBehaviour made from a prefab, and the two are linked through the model's Behaviour field and
 * the tile's TileObject and ObjectBehaviour fields. The prefabs must be loaded, and mainCanvas
 * set, before any Generate call, because the behaviours receive waterUIPrefab and mainCanvas for
 * their UI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class MapGenerator
{
    /// <summary>
    /// Prefab templates filled by either loader. They stay null until a loader has run, and Unity's
    /// Instantiate rejects a null original, so generating before loading fails.
    /// </summary>
    private static TileScript BlankTile, WaterTile;
    private static WaterDestinationBehaviour Destination;
    private static WaterDestinationBehaviour bigHouse;
    private static TruckBehaviour TruckObject;
    private static TileObjectBehaviour Wall;
    private static UnderpassTileBehaviour Underpass;
    private static WaterOasisBehaviour Oasis;

    private static RoadTileBehaviour RoadPrefab;
    private static RoadTileBehaviour RoadStartPrefab;
    private static RoadTileBehaviour RoadEndPrefab;
    private static HarryPotterCurveBehaviour HarryPotterCurvePrefab;
    private static RoadTileBehaviour switchPrefab;

    private static TileObjectDummyBehaviour IcePrefab;
    private static TileObjectDummyBehaviour trampolineLandingPrefab;
    private static MoveRoadTileBehaviour moveroadPrefab;
    private static TrampolineBehaviour trampolinePrefab;
    private static WaterBoilerBehaviour boilerPrefab;

    private static WaterUI waterUIPrefab;

    /// <summary>
    /// Canvas handed to every tile object and truck behaviour for its water UI. Nothing here
    /// assigns it, so callers must set it before generating.
    /// </summary>
    public static Canvas mainCanvas;

    /// <summary>
    /// Becomes true only at the very end of a loader, so it still reads false while
    /// LoadPrefabsAsync is partway through.
    /// </summary>
    public static bool IsLoaded = false;

    //pragma load 할때 불림
    public static void LoadPrefabs()
    {
        BlankTile = Resources.Load<TileScript>("Prefab/tileLand");
        WaterTile = Resources.Load<TileScript>("Prefab/tileWater");
        Oasis = Resources.Load<WaterOasisBehaviour>("Prefab/water oasis");
        Destination = Resources.Load<WaterDestinationBehaviour>("Prefab/water destination");
        bigHouse = Resources.Load<WaterDestinationBehaviour>("Prefab/waterHouseBig");
        Wall = Resources.Load<TileObjectBehaviour>("Prefab/wall");
        TruckObject = Resources.Load<TruckBehaviour>("Prefab/truck");
        RoadPrefab = Resources.Load<RoadTileBehaviour>("Prefab/RoadPrefab");
        RoadStartPrefab = Resources.Load<RoadTileBehaviour>("Prefab/RoadStartPrefab");
        RoadEndPrefab = Resources.Load<RoadTileBehaviour>("Prefab/RoadEndPrefab");
        Underpass = Resources.Load<UnderpassTileBehaviour>("Prefab/UnderpassPrefab");
        waterUIPrefab = Resources.Load<WaterUI>("Prefab/WaterUI");
        switchPrefab = Resources.Load<RoadTileBehaviour>("Prefab/switchTile");
        HarryPotterCurvePrefab = Resources.Load<HarryPotterCurveBehaviour>("Prefab/HarryPotterCurve");
        IcePrefab = Resources.Load<TileObjectDummyBehaviour>("Prefab/IcePrefab");
        trampolineLandingPrefab = Resources.Load<TileObjectDummyBehaviour>("Prefab/TrampolineReceiverPrefab");
        moveroadPrefab = Resources.Load<MoveRoadTileBehaviour>("Prefab/MoveroadPrefab");
        trampolinePrefab = Resources.Load<TrampolineBehaviour>("Prefab/TrampolinePrefab");
        boilerPrefab = Resources.Load<WaterBoilerBehaviour>("Prefab/WaterBoiler");

        IsLoaded = true;
    }

    // Async 로드 작업은 코루틴에서 수행
    public static IEnumerator LoadPrefabsAsync()
    {
        ResourceRequest blankTile = Resources.LoadAsync<TileScript>("Prefab/tileLand");
        yield return blankTile;
        // The as cast yields null instead of throwing if the loaded asset is not of the requested
        // type.
        BlankTile = blankTile.asset as TileScript;

        ResourceRequest waterTile = Resources.LoadAsync<TileScript>("Prefab/tileWater");
        yield return waterTile;
        WaterTile = waterTile.asset as TileScript;

        ResourceRequest oasis = Resources.LoadAsync<WaterOasisBehaviour>("Prefab/water oasis");
        yield return oasis;
        Oasis = oasis.asset as WaterOasisBehaviour;

        ResourceRequest destination = Resources.LoadAsync<WaterDestinationBehaviour>("Prefab/water destination");
        yield return destination;
        Destination = destination.asset as WaterDestinationBehaviour;

        ResourceRequest _bigHouse = Resources.LoadAsync<WaterDestinationBehaviour>("Prefab/waterHouseBig");
        yield return _bigHouse;
        bigHouse = _bigHouse.asset as WaterDestinationBehaviour;

        ResourceRequest wall = Resources.LoadAsync<TileObjectBehaviour>("Prefab/wall");
        yield return wall;
        Wall = wall.asset as TileObjectBehaviour;

        ResourceRequest truckObject = Resources.LoadAsync<TruckBehaviour>("Prefab/truck");
        yield return truckObject;
        TruckObject = truckObject.asset as TruckBehaviour;

        ResourceRequest roadPrefab = Resources.LoadAsync<RoadTileBehaviour>("Prefab/RoadPrefab");
        yield return roadPrefab;
        RoadPrefab = roadPrefab.asset as RoadTileBehaviour;

        ResourceRequest roadStartPrefab = Resources.LoadAsync<RoadTileBehaviour>("Prefab/RoadStartPrefab");
        yield return roadStartPrefab;
        RoadStartPrefab = roadStartPrefab.asset as RoadTileBehaviour;

        ResourceRequest roadEndPrefab = Resources.LoadAsync<RoadTileBehaviour>("Prefab/RoadEndPrefab");
        yield return roadEndPrefab;
        RoadEndPrefab = roadEndPrefab.asset as RoadTileBehaviour;

        ResourceRequest underpass = Resources.LoadAsync<UnderpassTileBehaviour>("Prefab/UnderpassPrefab");
        yield return underpass;
        Underpass = underpass.asset as UnderpassTileBehaviour;

        ResourceRequest _waterUIPrefab = Resources.LoadAsync<WaterUI>("Prefab/WaterUI");
        yield return _waterUIPrefab;
        waterUIPrefab = _waterUIPrefab.asset as WaterUI;

        ResourceRequest _switchPrefab = Resources.LoadAsync<RoadTileBehaviour>("Prefab/switchTile");
        yield return _switchPrefab;
        switchPrefab = _switchPrefab.asset as RoadTileBehaviour;

        ResourceRequest harryPotterCurvePrefab = Resources.LoadAsync<HarryPotterCurveBehaviour>("Prefab/HarryPotterCurve");
        yield return harryPotterCurvePrefab;
        HarryPotterCurvePrefab = harryPotterCurvePrefab.asset as HarryPotterCurveBehaviour;

        ResourceRequest icePrefab = Resources.LoadAsync<TileObjectDummyBehaviour>("Prefab/IcePrefab");
        yield return icePrefab;
        IcePrefab = icePrefab.asset as TileObjectDummyBehaviour;

        ResourceRequest _trampolineLandingPrefab = Resources.LoadAsync<TileObjectDummyBehaviour>("Prefab/TrampolineReceiverPrefab");
        yield return _trampolineLandingPrefab;
        trampolineLandingPrefab = _trampolineLandingPrefab.asset as TileObjectDummyBehaviour;

        ResourceRequest _moveroadPrefab = Resources.LoadAsync<MoveRoadTileBehaviour>("Prefab/MoveroadPrefab");
        yield return _moveroadPrefab;
        moveroadPrefab = _moveroadPrefab.asset as MoveRoadTileBehaviour;

        ResourceRequest _trampolinePrefab = Resources.LoadAsync<TrampolineBehaviour>("Prefab/TrampolinePrefab");
        yield return _trampolinePrefab;
        trampolinePrefab = _trampolinePrefab.asset as TrampolineBehaviour;

        ResourceRequest _boilerPrefab = Resources.LoadAsync<WaterBoilerBehaviour>("Prefab/WaterBoiler");
        yield return _boilerPrefab;
        boilerPrefab = _boilerPrefab.asset as WaterBoilerBehaviour;


        // Reached only after every request above has completed, so a caller can poll IsLoaded to
        // know all fields are filled.
        IsLoaded = true;
    }


    /// <summary>
    /// Instantiates a water or land tile at a world position the caller has already computed and
    /// records the grid position. Nothing checks that the two agree.
    /// </summary>
    public static TileScript GenerateTile(Vector3 worldPos, Vector2Int pos, bool isWater = false)
    {
        TileScript t;
        if (isWater)
            t = WaterTile;
        else
            t = BlankTile;
        TileScript res = GameObject.Instantiate<TileScript>(t, worldPos, Quaternion.identity, GlobalVariables.IngameObjectsParent);
        res.Pos = pos;
        return res;
    }

    //map 만들 때 가장 먼저 불리는 함수
    public static Dictionary<Vector2Int, TileScript> GenerateTiles(int width, int height, List<TileInfo> tileList)
    {
        Dictionary<Vector2Int, TileScript> tileDic = new Dictionary<Vector2Int, TileScript>();

        //타일 오브젝트 가질 수 있는 타일이랑 겉 타일을 튜토리얼 데이터셋에서 지정한다.
        for (int i=0; i<tileList.Count; i++)
        {
            Vector2Int iPos = tileList[i].Pos;
            // Repeated positions in tileList are skipped, since Dictionary.Add would throw on a
            // duplicate key.
            if (!tileDic.ContainsKey(iPos))
            {
                TileScript iTile = GenerateTile(
                CalculateTileWorldPos(iPos, width, height),
                iPos, true);
                tileDic.Add(iTile.Pos, iTile);
            }
        }

        //기본 동작: 겉타일은 검게, 속타일은 하얗게 만든다.
        for (int i = 0; i < width; ++i)
        {
            for (int j = 0; j < height; ++j)
            {
                Vector2Int tilePos = new Vector2Int(i, j);
                Vector3 worldPos = CalculateTileWorldPos(tilePos, width, height);

                //dictionary에 없다면 생긴 대로 검, 하얀색 타일 배치
                if (!tileDic.ContainsKey(tilePos))
                {
                    TileScript tileInst = GenerateTile(worldPos, tilePos);
                    tileDic.Add(tileInst.Pos, tileInst);
                }
            }
        }

        return tileDic;
    }

    //월드에서 타일 정중앙에 있는 위치 world position
    public static Vector3 CalculateTileWorldPos(Vector2Int pos, int width, int height)
    {
        Vector3 worldPos = new Vector3(-GlobalVariables.TileSize * (width - 1) / 2.0f, 0, 0);
        worldPos.z = -GlobalVariables.TileSize * (height - 1) / 2.0f;
        worldPos.z += GlobalVariables.TileSize * pos.y;
        worldPos.x += GlobalVariables.TileSize * pos.x;
        return worldPos;
    }


    /// <summary>
    /// Maps an edge cell to the cell just beyond it, testing left, right, bottom and top in that
    /// order. Because of that order a corner always goes sideways: with width 5, (0,0) gives (-1,0)
    /// and (4,0) gives (5,0). An inner cell logs an error and returns (-1,-1) as a marker.
    /// </summary>
    public static Vector2Int GetOuterTilePos(Vector2Int pos, int width, int height)
    {
        if (pos.x == 0)
            return new Vector2Int(-1, pos.y);
        if (pos.x == width-1)
            return new Vector2Int(width, pos.y);
        if (pos.y == 0)
            return new Vector2Int(pos.x, -1);
        if (pos.y == height-1)
            return new Vector2Int(pos.x, height);
        Debug.LogError("Try to Calc Outer Tile at Inside");
        return new Vector2Int(-1, -1);
    }


    public static TileScript GenerateOuterTile(Vector2Int pos, int width, int height)
    {
        Vector2Int tilePos = GetOuterTilePos(pos, width, height);

        // Adding one turns the (-1,-1) marker into zero, so this tests that GetOuterTilePos did
        // not return its inner-cell marker.
        if(tilePos + Vector2Int.one!= Vector2Int.zero)
            return GenerateTile(width, height, tilePos.x, tilePos.y);
        Debug.LogError("Try to Create Outer Tile at Inside");
        return null;
    }

    /// <summary>
    /// Always instantiates a land tile. The position formula equals CalculateTileWorldPos, written
    /// as TileSize times the offset from the grid centre: xPos 5 with width 5 gives 3s.
    /// </summary>
    public static TileScript GenerateTile(int width, int height, int xPos, int yPos)
    {
        TileScript res = GameObject.Instantiate<TileScript>(BlankTile,
            new Vector3(
                (GlobalVariables.TileSize * (xPos - (width - 1) / 2.0f)),
                0,
                (GlobalVariables.TileSize * (yPos - (height - 1) / 2.0f))),
            Quaternion.identity, GlobalVariables.IngameObjectsParent);
        res.Pos = new Vector2Int(xPos, yPos);
        return res;
    }

    /// <summary>
    /// Picks the model class from info.ObjectType, initialises it with the info and its position,
    /// and attaches it to the tile. Only then does it create the behaviour, so the tile's
    /// TileObject is already set when GenerateTileObjectBehaviour runs.
    /// </summary>
    public static TileObject GenerateTileObject(TileObjectInfo info, TileScript tileScript)
    {
        TileObject res;
        switch (info.ObjectType)
        {
            case TileObjectType.WaterDestination:
                //WaterDestination 만들기
                res = new WaterDestination();
                break;


            case TileObjectType.WaterSource:
                //WaterSource 만들기
                if(info.GetParam("max") >= 4)
                    res = new WaterOasis();
                else
                    res = new WaterSource();
                break;

            case TileObjectType.UnderpassTile:
                res = new UnderpassTile();
                break;

            case TileObjectType.HarryPotterCurve:
                res = new HarryPotterCurve();
                break;


            case TileObjectType.SwitchTile:
                res = new SwitchTileObject();
                break;

            case TileObjectType.IceRoad:
                res = new IceRoad();
                break;

            case TileObjectType.MoveRoadTile:
                res = new MoveRoadTile();
                break;

            case TileObjectType.Trampoline:
                res = new TrampolineTile();
                break;

            case TileObjectType.TrampolineLanding:
                res = new TrampolineLanding();
                break;

            case TileObjectType.Boiler:
                res = new WaterBoiler();
                break;

            // None shares the obstacle model with Obstacle. Any type not listed falls through to
            // TileObjectDummy.
            case TileObjectType.None:
            case TileObjectType.Obstacle:
                res = new ObstacleObject();
                break;

            default:
                res = new TileObjectDummy();
                break;
        }
        res.Init(info, info.Pos);
        tileScript.TileObject = res;
        GenerateTileObjectBehaviour(res, tileScript);
        return res;
    }

    /// <summary>
    /// Chooses a prefab from the model's ObjectType and parents the copy to the tile's ModelOffset,
    /// so it follows that transform. Most cases ask the model for its prefab through
    /// GetBehaviourResource. Switch, curve, move road and trampoline landing use prefabs cached
    /// here, and unlisted types get a wall.
    /// </summary>
    public static TileObjectBehaviour GenerateTileObjectBehaviour(TileObject tileObj, TileScript tileScript)
    {
        TileObjectType objType = tileObj.ObjectType;
        Transform offset = tileScript.ModelOffset;

        TileObjectBehaviour res;
        switch (objType)
        {
            case TileObjectType.WaterDestination:
                // A boiled destination uses the big house prefab instead of its own resource. The
                // cast relies on a WaterDestination type always carrying a WaterDestination model,
                // and any other model would make it null.
                if ((tileObj as WaterDestination).IsBoiled)
                {
                    res = GameObject.Instantiate<WaterDestinationBehaviour>(bigHouse, offset);
                }
                else
                {
                    res = GameObject.Instantiate<TileObjectBehaviour>(tileObj.GetBehaviourResource(), offset);
                }
                break;
            case TileObjectType.WaterSource:
                res = GameObject.Instantiate<TileObjectBehaviour>(tileObj.GetBehaviourResource(), offset);
                break;

            case TileObjectType.None:
                res = GameObject.Instantiate<TileObjectBehaviour>(tileObj.GetBehaviourResource(), offset);
                break;

            case TileObjectType.UnderpassTile:
                res = GameObject.Instantiate<TileObjectBehaviour>(tileObj.GetBehaviourResource(), offset);
                break;

            case TileObjectType.SwitchTile:
                res = GameObject.Instantiate<RoadTileBehaviour>(switchPrefab, offset);
                break;

            case TileObjectType.HarryPotterCurve:
                res = GameObject.Instantiate<HarryPotterCurveBehaviour>(HarryPotterCurvePrefab, offset);
                break;

            case TileObjectType.IceRoad:
                res = GameObject.Instantiate<TileObjectBehaviour>(tileObj.GetBehaviourResource(), offset);
                break;

            case TileObjectType.MoveRoadTile:
                res = GameObject.Instantiate<MoveRoadTileBehaviour>(moveroadPrefab, offset);
                break;

            case TileObjectType.Trampoline:
                res = GameObject.Instantiate<TileObjectBehaviour>(tileObj.GetBehaviourResource(), offset);
                break;

            case TileObjectType.TrampolineLanding:
                res = GameObject.Instantiate<TileObjectDummyBehaviour>(trampolineLandingPrefab, offset);
                break;

            case TileObjectType.Boiler:
                res = GameObject.Instantiate<TileObjectBehaviour>(tileObj.GetBehaviourResource(), offset);
                break;

            case TileObjectType.Obstacle:
                res = GameObject.Instantiate<TileObjectBehaviour>(tileObj.GetBehaviourResource(), offset);
                break;

            default:
                res = GameObject.Instantiate<TileObjectBehaviour>(Wall, offset);
                break;
        }



        // Init runs first, then initUI, and only then do the model and tile get pointed at the
        // behaviour. waterUIPrefab and mainCanvas are read at this moment, so both must already be
        // set.
        res.Init(tileObj);
        res.initUI(waterUIPrefab, mainCanvas);
        tileObj.Behaviour = res;
        tileScript.ObjectBehaviour = res;
        return res;
    }

    /// <summary>
    /// Builds a road model at pos. When no tile is given it returns the model alone, with no
    /// behaviour and no tile links.
    /// </summary>
    public static RoadTile GenerateRoadTileObject(Vector2Int pos, TileScript tile = null, bool isStartRoad=false, bool isEndRoad=false)
    {
        RoadTile roadTile = new RoadTile();
        roadTile.Init(pos, isStartRoad, isEndRoad);
        if (tile != null)
        {
            roadTile.Behaviour = GenerateRoadTileBehaviour(roadTile, tile, isStartRoad, isEndRoad);
            tile.TileObject = roadTile;
            tile.ObjectBehaviour = roadTile.Behaviour;
            // Start and end roads deactivate the tile's TileModelRoot, so the tile model is not
            // shown on those cells.
            if (isStartRoad | isEndRoad)
                tile.TileModelRoot.SetActive(false);
        }
        return roadTile;
    }

    /// <summary>
    /// Every road, including start and end roads, is built from RoadPrefab and parented to the
    /// tile's ModelOffset.
    /// </summary>
    public static RoadTileBehaviour GenerateRoadTileBehaviour(RoadTile road, TileScript tile, bool isStartRoad, bool isEndroad)
    {
        Transform offset = tile.ModelOffset;
        RoadTileBehaviour res;
        res = GameObject.Instantiate<RoadTileBehaviour>(RoadPrefab, offset);
        res.Init(road);
        return res;
    }

    /// <summary>
    /// Initialises the truck with the outer tile's grid position and the grid size before its
    /// behaviour is made. The behaviour then receives the tile itself as its starting place.
    /// </summary>
    public static Truck GenerateTruck(TileScript startOuterTile, int truckSize, int width, int height)
    {
        Truck truck = new Truck();

        truck.Init(truckSize, startOuterTile.Pos, width, height);
        truck.Behaviour = GenerateTruckBehaviour(truck, startOuterTile);

        return truck;
    }

    public static TruckBehaviour GenerateTruckBehaviour(Truck truck, TileScript startTile)
    {
        // Unlike tile objects, the truck is parented to the shared in-game root rather than to any
        // tile's ModelOffset.
        TruckBehaviour res = GameObject.Instantiate<TruckBehaviour>(TruckObject, GlobalVariables.IngameObjectsParent);
        res.Init(truck, startTile);
        res.InitUI(waterUIPrefab, mainCanvas);
        return res;
    }

    //solution road 정보를 RoadTile 리스트로 변경
    public static Dictionary<Vector2Int, RoadTile> MakeSolutionToRoadDic(List<SolutionRoad> solutions)
    {
        Dictionary<Vector2Int, RoadTile> dic = new Dictionary<Vector2Int, RoadTile>();
        for (int i=0; i<solutions.Count; i++)
        {
            RoadTile road = new RoadTile();
            road.Init(solutions[i].pos, false, false);
            road.FixedDirFrom = solutions[i].dirFrom;
            road.FixedDirTo = solutions[i].dirTo;
            dic.Add(road.Pos, road);
        }
        return dic;
    }
}
