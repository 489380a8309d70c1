/*
 * Runs a tile-map stage editor: it builds a TileMap, loads and saves stages through a
 * MapSerializer, and turns each tile click into placing, cycling, retargeting or removing a tile
 * object according to the selected EditorType. Awake loads prefabs and publishes the static
 * instance. Start creates the serializer and tile map, resets to a blank grid, reloads any map
 * handed back through GlobalVariables, and subscribes to the two stage lists. Click handling
 * shares the fields type, isSelectingTarget, selectChangeObj and touchBlock. Edits live in the
 * TileMap until SetMapInfo copies them into the serializer, which saving, rotating and StartGame
 * all call first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;

public class MapEditorManager : MonoBehaviour
{
    /// <summary>
    /// Click modes for ClickTile's dispatch switch, chosen by the setter methods below; Start and
    /// End fall back to Source after one placement.
    /// </summary>
    public enum EditorType
    {
        Source, Destination, Start, End, Remove, Tunnel, Tile, HarryPotter, Ice, Trampoline, Boiler, BigHouse, Obstacle, Rotate
    }

    // For accessing from TileObject
    private static MapEditorManager instance;
    public static MapEditorManager Instance { get { return instance; } }

    /// <summary>
    /// Clears the static accessor so it does not keep returning this component once it is disabled;
    /// only Awake assigns it again.
    /// </summary>
    private void OnDisable()
    {
        instance = null;
    }

    private void Awake()
    {
        MapGenerator.LoadPrefabs();

        instance = this;
    }


    /// <summary>
    /// All tile and object edits go through this map; it is null until Start runs, so public
    /// editing methods must not be called before then.
    /// </summary>
    private TileMap tileMap;
    [SerializeField] public WaterUI WaterUI;
    [SerializeField] public Canvas MainCanvas;
    [SerializeField] public InputField FileName;
    [SerializeField] public InputField StageName;
    /// <summary>
    /// Holds the current stage data in serializer.Info, whose tile list ResetAll passes to the new
    /// grid and which StartGame hands to the Ingame scene.
    /// </summary>
    private MapSerializer serializer;

    [SerializeField] public GameObject RealSavePopup;

    public Image SolutionImage;

    public ChapterTableStagesManager chapterTableStagesManager;
    public AllStagesManager allStagesManager;

    [SerializeField] public Transform IngameObjectsParent;

    /// <summary>
    /// Side length of the blank grid built by ResetAll.
    /// </summary>
    private const int initSize = 5;
    /// <summary>
    /// True while the overwrite popup is open; ClickTile ignores every click until RealSaveStage or
    /// ClosePopup clears it.
    /// </summary>
    private bool touchBlock;
    /// <summary>
    /// Upper bound passed to every width and height change.
    /// </summary>
    private const int MaxMapSize = 12;

    /// <summary>
    /// Order matters here: the serializer and tileMap must exist before ResetAll, because ResetAll
    /// reads serializer.Info.Tiles and rebuilds tileMap.
    /// </summary>
    void Start()
    {
        this.serializer = new MapSerializer();

        MapGenerator.LoadPrefabs();
        MapGenerator.mainCanvas = MainCanvas;

        this.tileMap = new TileMap();

        ResetAll();

        tileMap.RepositionAllObjects();

        RealSavePopup.SetActive(false);

        SolutionImage.gameObject.SetActive(false);

        // A map left in GlobalVariables, such as the one StartGame stored before switching scenes,
        // is reloaded; solution roads are restored only when the list has entries.
        if (GlobalVariables.EditorMapInfo != null)
        {
            LoadStage(GlobalVariables.EditorMapInfo);
            if (GlobalVariables.SolutionRoad.Count > 0)
            {
                tileMap.SetSolutionRoads(GlobalVariables.SolutionRoad);
            }
        }
        // The target-selection markers stay hidden until a switch or trampoline is clicked.
        selectTileObjOne.SetActive(false);
        selectTileObjTwo.SetActive(false);

        CheckSolution();

        // Picking a stage in either list loads it through the LoadStage overload that matches the
        // event's delegate type.
        chapterTableStagesManager.StageSelected += LoadStage;
        allStagesManager.StageSelected += LoadStage;
    }

    /// <summary>
    /// Rebuilds a 5×5 grid, passing the origin and (4,4), the opposite corner of that grid, then
    /// sets the serializer's size to match so a later save or rotation starts from the same
    /// dimensions.
    /// </summary>
    public void ResetAll()
    {
        tileMap.DestroyAllTiles();
        tileMap.InitTiles(initSize, initSize, serializer.Info.Tiles, Vector2Int.zero, Vector2Int.one * 4);
        tileMap.SetTilesForEditor();
        
        serializer.SetWidth(initSize);
        serializer.SetHeight(initSize);
    }

    /// <summary>
    /// Copies the edited map into the serializer under the name typed in FileName; it must run
    /// before anything reads serializer.Info, or recent edits are missing.
    /// </summary>
    public void SetMapInfo()
    {
        tileMap.PutMapDataIntoMapSerializer(serializer, FileName.text);
    }

    /// <summary>
    /// Closes the popup and lifts the click block, writes the stage, then refreshes both stage
    /// lists so they pick up a new or changed file.
    /// </summary>
    public void RealSaveStage()
    {
        touchBlock = false;
        RealSavePopup.SetActive(false);

        SetMapInfo();
        serializer.Serialize(FileName.text);

        chapterTableStagesManager.RestoreStageList();
        allStagesManager.RestoreStageList();
    }

    public void StartGame()
    {
        SetMapInfo();

        // The current map is handed to the InGame scene through globals, with an empty solution
        // list and SandBoxMap mode.
        GlobalVariables.EditorMapInfo = serializer.Info;
        GlobalVariables.SolutionRoad = new List<SolutionRoad>();
        GlobalVariables.CurrentGameMode = GlobalVariables.GameMode.SandBoxMap;
        SceneManager.LoadScene("Ingame");
    }

    public void ClosePopup()
    {
        RealSavePopup.SetActive(false);
        touchBlock = false;
    }

    /// <summary>
    /// An existing name opens a confirmation popup and blocks clicks instead of writing; a new name
    /// is written at once.
    /// </summary>
    public void SaveStage()
    {
        if (serializer.IsStageExist(FileName.text))
        {
            touchBlock = true;
            RealSavePopup.SetActive(true);
        }
        else
        {
            RealSaveStage();
        }
    }

    /// <summary>
    /// When tileMap reports that the tile's object must go, it is removed through
    /// RemovePositionObjects, which also refreshes the solution image.
    /// </summary>
    public void ChangeTile(Vector2Int pos)
    {
        bool removeObject;
        tileMap.ReplaceTileIfIsTileWater(pos, true, out removeObject);

        if (removeObject)
        {
            RemovePositionObjects(pos);
        }
    }

    /// <summary>
    /// Rebuilds the scene from info: tiles first, then their objects, then editor setup. The
    /// solution image follows three cases: a null list keeps it hidden, an empty list leaves it to
    /// CheckSolution's global flag, and a non-empty list always shows it.
    /// </summary>
    void GenerateStage(MapInfoBase info)
    {
        // Delete existing tiles
        tileMap.DestroyAllTiles();

        // The stage name is copied into FileName, lowercased, only when the field is empty, so a
        // name the user typed is never overwritten.
        if (info.StageName != "" && FileName.text == "")
        {
            FileName.text = info.StageName.ToLower();
        }

        tileMap.InitTiles(info);
        tileMap.InitTileObjects(info.TileObjects);
        tileMap.SetTilesForEditor();

        SolutionImage.gameObject.SetActive(false);

        if (info.SolutionList != null)
        {
            tileMap.SetSolutionRoads(info.SolutionList);
            CheckSolution();

            if (info.SolutionList.Count != 0)
            {
                SolutionImage.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Loads the stage named in the FileName field.
    /// </summary>
    public void LoadStage()
    {
        LoadStage(FileName.text);
    }

    public void LoadStage(string stage)
    {
        // FileName is set before loading, so GenerateStage's fill-in from StageName does not apply
        // to stages loaded by name.
        FileName.text = stage;
        var mapInfo = this.serializer.LoadMapInfo(stage);
        LoadStage(mapInfo);
    }

    public void LoadStage(MapInfoBase info)
    {
        // A null info leaves the serializer's current data and the map in place.
        if(info != null)
        {
            // The serializer takes the info before the rebuild, so later saves and rotations start
            // from the loaded stage.
            this.serializer.SetMapInfo(info);
            GenerateStage(info);
        }
    }

    void MakeTileObject(TileObjectInfo info, Vector2Int pos)
    {
        tileMap.AddNewTileObject(info, pos);
    }

    /// <summary>
    /// Width and height changes touch only tileMap, capped at MaxMapSize; the serializer sees the
    /// new size at the next SetMapInfo.
    /// </summary>
    public void UpWidth()
    {
        tileMap.ScaleWidth(1, MaxMapSize);
    }

    public void DownWidth()
    {
        tileMap.ScaleWidth(-1, MaxMapSize);
    }

    public void UpHeight()
    {
        tileMap.ScaleHeight(1, MaxMapSize);
    }

    public void DownHeight()
    {
        tileMap.ScaleHeight(-1, MaxMapSize);
    }

    /// <summary>
    /// Edits are synced into the serializer first, then the data is rotated there and the whole
    /// scene is rebuilt from it; without the sync, unsaved edits would be lost by the rebuild.
    /// </summary>
    public void TurnRight()
    {
        SetMapInfo();
        serializer.TurnRightInfoData();
        GenerateStage(serializer.Info);
    }

    /// <summary>
    /// Current click mode; it starts as Source.
    /// </summary>
    EditorType type = EditorType.Source;
    /// <summary>
    /// True while a switch or trampoline is picked and its markers are shown; the next click on
    /// another tile either retargets it or cancels.
    /// </summary>
    bool isSelectingTarget = false;
    TileObject selectChangeObj;
    /// <summary>
    /// Marker One sits over the picked object and marker Two over its current target.
    /// </summary>
    public GameObject selectTileObjOne, selectTileObjTwo;

    /// <summary>
    /// In selection mode this acts as a cancel: it hides the markers and returns without removing
    /// anything, so removal, and every construct path that calls it, works only outside selection.
    /// </summary>
    public void RemovePositionObjects(Vector2Int pos)
    {
        // 0, 1 칸 지우기.
        if(isSelectingTarget){
            selectTileObjOne.SetActive(false);
            selectTileObjTwo.SetActive(false);
            isSelectingTarget = false;
            selectChangeObj = null;
            return;
        }
        
        tileMap.RemoveTileObjectAtIfExists(pos);

        CheckSolution();
    }

    /// <summary>
    /// These setters only change type; the next ClickTile acts on it.
    /// </summary>
    public void SetToBigHouse()
    {
        type = EditorType.BigHouse;
    }
    public void SetToBoiler()
    {
        type = EditorType.Boiler;
    }

    public void SetToStart()
    {
        type = EditorType.Start;
    }

    public void SetToEnd()
    {
        type = EditorType.End;
    }

    public void SetToSource()
    {
        type = EditorType.Source;
    }

    public void SetToRemove()
    {
        type = EditorType.Remove;
    }

    public void SetToDest()
    {
        type = EditorType.Destination;
    }

    public void SetTunnel()
    {
        type = EditorType.Tunnel;
    }

    public void SetToTile()
    {
        type = MapEditorManager.EditorType.Tile;
    }

    public void SetHarryPotter()
    {
        type = MapEditorManager.EditorType.HarryPotter;
    }

    public void SetIce()
    {
        type = MapEditorManager.EditorType.Ice;
    }

    public void SetRotate()
    {
        type = MapEditorManager.EditorType.Rotate;
    }
    public void SetTrampoline()
    {
        type = EditorType.Trampoline;
    }
    public void SetObstacle()
    {
        type = EditorType.Obstacle;
    }

    

    /// <summary>
    /// Checks run in a fixed order: click block, the start outer tile, a switch, a trampoline, a
    /// pending retarget, then the mode switch. A switch or trampoline therefore always opens target
    /// selection whatever the mode, and the solution image is refreshed after every click that is
    /// not blocked.
    /// </summary>
    public void ClickTile(TileScript tile)
    {
        if(touchBlock)
        {
            return;
        }

        if(tileMap.StartOuterTilePos == tile.Pos)
        {
           // A click on the start outer tile changes the truck size and rebuilds the water UI
           // instead of editing the tile.
           tileMap.ChangeTruckSizeAndInitUI(WaterUI, MainCanvas);
        }
        else if(tile.TileObject != null && tile.TileObject.ObjectType == TileObjectType.SwitchTile)
        {
            // 처음 스위치 눌렀을 경우
            selectTileObjOne.SetActive(true);
            // Markers float 4 units above the tiles; marker Two is placed at the world position of
            // the object's current target.
            selectTileObjOne.transform.position = tile.transform.position + Vector3.up * 4f;
            selectTileObjTwo.SetActive(true);
            Vector2Int TargetPos = ((SwitchTileObject)tile.TileObject).TargetPos;
            selectTileObjTwo.transform.position = tileMap.GetTilePosAt(TargetPos) + Vector3.up * 4f;
            selectChangeObj = tile.TileObject;
            
            isSelectingTarget = true;
        }
        else if(tile.TileObject != null && tile.TileObject.ObjectType == TileObjectType.Trampoline)
        {
            selectTileObjOne.SetActive(true);
            selectTileObjOne.transform.position = tile.transform.position + Vector3.up * 4f;
            selectTileObjTwo.SetActive(true);
            Vector2Int TargetPos = ((TrampolineTile)tile.TileObject).NextPos;
            selectTileObjTwo.transform.position = tileMap.GetTilePosAt(TargetPos) + Vector3.up * 4f;
            selectChangeObj = tile.TileObject;
            isSelectingTarget = true;
        }
        else if(isSelectingTarget == true)
        {
            // A switch may be retargeted only onto another tile that holds an object, while a
            // trampoline may target any other tile. Retargeting rewrites x and y in a fresh info
            // and re-inits the object in place, and selection stays active, so further clicks keep
            // moving the target.
            if(selectChangeObj is SwitchTileObject && selectChangeObj.Pos != tile.Pos && tileMap.TileObjectExistsAt(tile.Pos))
            {
                
                var newInfo = selectChangeObj.GenerateInfo();
                newInfo.SetParam("x", tile.Pos.x);
                newInfo.SetParam("y", tile.Pos.y);

                selectChangeObj.Init(newInfo, selectChangeObj.Pos);
                selectTileObjTwo.transform.position = tile.transform.position + Vector3.up * 4f;
            }
            else if(selectChangeObj is TrampolineTile && selectChangeObj.Pos != tile.Pos)
            {
                
                var newInfo = selectChangeObj.GenerateInfo();
                newInfo.SetParam("x", tile.Pos.x);
                newInfo.SetParam("y", tile.Pos.y);

                selectChangeObj.Init(newInfo, selectChangeObj.Pos);
                selectTileObjTwo.transform.position = tile.transform.position + Vector3.up * 4f;
            }
            else{
                // 만약 트럭이 지나가는 도로가 아니면,
                selectTileObjOne.SetActive(false);
                selectTileObjTwo.SetActive(false);
                selectChangeObj = null;
                isSelectingTarget = false;
            }
        }
        else
        {
            switch (type)
            {
                // 젤 첨에 여기 도달함. Source 라서 소스 설치됨.
                case EditorType.Source:
                    ConstructSourceTile(tile);
                    break;
                case EditorType.Destination:
                    ConstructDestinationTile(tile);
                    break;
                case EditorType.Remove:
                    RemovePositionObjects(tile.Pos);
                    break;
                case EditorType.Start:
                    // Start and End set a single position, revert the mode to Source and
                    // reposition all objects to match the new endpoints.
                    tileMap.SetStartPos(tile.Pos);
                    type = EditorType.Source; 
                    tileMap.RepositionAllObjects(); 
                    break;
                case EditorType.End:
                    tileMap.SetEndPos(tile.Pos); 
                    type = EditorType.Source; 
                    tileMap.RepositionAllObjects(); 
                    break;
                case EditorType.Tile:
                    ChangeTile(tile.Pos); 
                    break;
                case EditorType.HarryPotter:
                    ConstructHarryPotterAndSwitch(tile); 
                    break;
                case EditorType.Tunnel:
                    ConstructTunnelTile(tile); 
                    break;
                case EditorType.Ice:
                    ConstructIce(tile); 
                    break;
                case EditorType.Trampoline:
                    ConstructTrampoline(tile);
                    break;
                case EditorType.Boiler:
                    ConstructBoiler(tile);
                    break;
                case EditorType.BigHouse:
                    ConstructDestinationTile(tile, true);
                    break;
                case EditorType.Obstacle:
                    ConstructObstacleTile(tile);
                    break;
                case EditorType.Rotate:
                    RotateTileObject(tile);
                    break;
            }
        }

        CheckSolution();
    }

    /// <summary>
    /// Mirrors the global flag recording whether the editor map's solution was cleared in game;
    /// this class only reads it.
    /// </summary>
    void CheckSolution()
    {
        SolutionImage.gameObject.SetActive( GlobalVariables.EditorInGameSolutionCleared );
    }

    /// <summary>
    /// A placeholder object of type None, which the HarryPotter and Obstacle cycles start from.
    /// </summary>
    void MakeNoneObject(Vector2Int pos){
        var objectInfo = new TileObjectInfo(pos, TileObjectType.None);
        MakeTileObject(objectInfo, pos);
    }
    
    /// <summary>
    /// Cycle: an empty tile gets a boiler, a boiler is removed, underpasses and trampolines are
    /// left alone, and any other object is replaced by a boiler.
    /// </summary>
    void ConstructBoiler(TileScript tile){
        Debug.Log("Click Here " + tile.Pos);

        if (tile.TileObject == null)
        {
            var info = new TileObjectInfo(tile.Pos, TileObjectType.Boiler);
            MakeTileObject(info, tile.Pos);
            return;
        }
        else
        {
            // Change
            var objectType = tile.TileObject.ObjectType;

            switch (objectType)
            {
                case TileObjectType.UnderpassTile:
                case TileObjectType.Trampoline:
                    break;
                case TileObjectType.Boiler:
                    RemovePositionObjects(tile.Pos);
                    break;
                default:
                    RemovePositionObjects(tile.Pos);
                    var info = new TileObjectInfo(tile.Pos, TileObjectType.Boiler);
                    MakeTileObject(info, tile.Pos);
                    break;
            }
        }
        
    }

    /// <summary>
    /// An empty tile or a None placeholder becomes ice and ice is removed; every other object type
    /// is left unchanged.
    /// </summary>
    void ConstructIce(TileScript tile)
    {
        Debug.Log("Click Here " + tile.Pos);

        if (tile.TileObject == null)
        {
            TileObjectInfo info = new TileObjectInfo(tile.Pos, TileObjectType.IceRoad);
            MakeTileObject(info, tile.Pos);
            return;
        }

        // Change
        var objectType = tile.TileObject.ObjectType;

        switch (objectType)
        {
            case TileObjectType.None:
            {
                RemovePositionObjects(tile.Pos);
                var info = new TileObjectInfo(tile.Pos, TileObjectType.IceRoad);
                MakeTileObject(info, tile.Pos);
            }
            break;
            case TileObjectType.IceRoad:
            {
                RemovePositionObjects(tile.Pos);
            }
            break;
        }
    }
    
    /// <summary>
    /// An empty tile, a None placeholder or a trampoline becomes a landing, and a landing becomes a
    /// trampoline; other object types are left unchanged.
    /// </summary>
    void ConstructTrampoline(TileScript tile)
    {
        Debug.Log("Click Here " + tile.Pos);

        if (tile.TileObject == null)
        {
            TileObjectInfo info = new TileObjectInfo(tile.Pos, TileObjectType.TrampolineLanding);
            MakeTileObject(info, tile.Pos);
            return;
        }

        var objectType = tile.TileObject.ObjectType;

        switch (objectType)
        {
            case TileObjectType.None:
            {
                RemovePositionObjects(tile.Pos);
                TileObjectInfo info = new TileObjectInfo(tile.Pos, TileObjectType.TrampolineLanding);
                MakeTileObject(info, tile.Pos);
            }break;
            case TileObjectType.Trampoline:
            {
                RemovePositionObjects(tile.Pos);
                TileObjectInfo info = new TileObjectInfo(tile.Pos, TileObjectType.TrampolineLanding);
                MakeTileObject(info, tile.Pos);
            }break;
            case TileObjectType.TrampolineLanding:
            {
                RemovePositionObjects(tile.Pos);
                TileObjectInfo info = new TileObjectInfo(tile.Pos, TileObjectType.Trampoline);
                MakeTileObject(info, tile.Pos);
            }break;
        }
    }

    /// <summary>
    /// An empty tile first gets a None placeholder, and the next click turns it into a curve
    /// running from Down to Up turned right once. Other object types, including switches, are left
    /// unchanged here.
    /// </summary>
    void ConstructHarryPotterAndSwitch(TileScript tile)
    {
        Debug.Log("Click Here " + tile.Pos);

        if (tile.TileObject == null)
        {
            MakeNoneObject(tile.Pos);
            return;
        }

        // Change
        var objectType = tile.TileObject.ObjectType;

        switch (objectType)
        {
            case TileObjectType.None:
                {
                    RemovePositionObjects(tile.Pos);
                    var info = new TileObjectInfo(tile.Pos, TileObjectType.HarryPotterCurve);
                    info.SetParam("dirFrom", (int)RoadDirection.Down);
                    info.SetParam("dirTo", (int)((RoadDirection.Up).GetRight()));
                    MakeTileObject(info, tile.Pos);
                    break;
                }
                

            case TileObjectType.HarryPotterCurve:
                {
                    RoadDirection dirFrom = ((HarryPotterCurve)tile.TileObject).DirFrom;
                    RoadDirection rightDir = dirFrom.GetRight();

                    // The curve rotates one step right per click. When the next step would bring
                    // dirFrom to Down, the curve becomes a switch aimed at (0,0), so the None,
                    // curve and switch states cycle in turn.
                    if (rightDir == RoadDirection.Down)
                    {
                        RemovePositionObjects(tile.Pos);
                        var info = new TileObjectInfo(tile.Pos, TileObjectType.SwitchTile);
                    
                        info.SetParam("x", 0);
                        info.SetParam("y", 0);
                        MakeTileObject(info, tile.Pos);
                    }
                    else
                    {
                        var info = tile.TileObject.GenerateInfo();
                        // Both ends turn together: the new dirTo is the old dirFrom turned right
                        // twice, which is the new dirFrom turned right once more.
                        info.SetParam("dirFrom", (int)dirFrom.GetRight()); // 왼쪽으로 오도록 회전시킴
                        info.SetParam("dirTo", (int)rightDir.GetRight());
                        // The curve is re-inited in place rather than recreated, so its UI is
                        // rebuilt explicitly on the next line.
                        tile.TileObject.Init(info, tile.Pos);


                        tile.TileObject.Behaviour.initUI(WaterUI, MainCanvas);
                    }

                    break;
                }
        }
    }


    /// <summary>
    /// New houses are Purple and need 1, with boiled set for big houses. Each later click in the
    /// same mode advances the water type via Next(), and when the current type is Pure the
    /// requirement also rises by one. A Pure house needing 3 is removed; for example, a Pure house
    /// needing 2 becomes one needing 3 with the next water type.
    /// </summary>
    void ConstructDestinationTile(TileScript tile, bool boiled = false)
    {
        Debug.Log("Click Here " + tile.Pos);

        // C# needs this variable assigned before the switch; its value is used only when make is
        // true, and every such path assigns it.
        var info = new TileObjectInfo();
        if (tile.TileObject == null)
        {
            info = new TileObjectInfo(tile.Pos, TileObjectType.WaterDestination);
            info.SetParam("max", 1);
            info.SetParam("waterType", (int)(WaterType.Purple));
            info.SetParam("boiled", boiled ? 1 : 0);
            MakeTileObjectOnPos(tile.Pos, info);
        }
        else
        {
            bool make = false;
            // Object kinds whose InteractType is not listed leave make false and are not changed.
            switch (tile.TileObject.InteractType)
            {
                case InteractType.None:
                case InteractType.Source:
                case InteractType.UnderPass:
                    info = new TileObjectInfo(tile.Pos, TileObjectType.WaterDestination);
                    info.SetParam("max", 1);
                    info.SetParam("waterType", (int)(WaterType.Purple));
                    info.SetParam("boiled", boiled ? 1 : 0);
                    make = true;
                    break;

                case InteractType.Destination:
                    {
                        var destination = (tile.TileObject as WaterDestination);
                        // A house clicked in the other mode (big house versus normal) is replaced
                        // by a fresh Purple house needing 1, so switching modes restarts its cycle
                        // instead of advancing it.
                        if (destination.IsBoiled != boiled)
                        {
                            info = new TileObjectInfo(tile.Pos, TileObjectType.WaterDestination);
                            info.SetParam("max", 1);
                            info.SetParam("waterType", (int)(WaterType.Purple));
                            info.SetParam("boiled", boiled ? 1 : 0);
                            make = true;
                            break;
                        }



                        if (destination.Require == 3 && destination.WaterType == WaterType.Pure)
                        {
                            RemovePositionObjects(tile.Pos);
                            // 이걸 안 해주면 Code: System.NullReferenceException: Object reference not set to an instance of an object
                            // MapGenerator.InitTile
                            // 이 에러 발생
                            tile.TileObject = null;
                        }
                        else
                        {
                            info = tile.TileObject.GenerateInfo();
                            if (destination.WaterType == WaterType.Pure)
                            {
                                info.SetParam("max", destination.Require + 1);
                            }
                            info.SetParam("waterType", (int)(destination.WaterType.Next()));
                            info.SetParam("boiled", boiled ? 1 : 0);
                            make = true;
                        }
                    }
                    break;
            }

            if (make)
            {
                MakeTileObjectOnPos(tile.Pos, info);
            }
        }

    }

    /// <summary>
    /// Removing first keeps at most one object per position; the removal also refreshes the
    /// solution image.
    /// </summary>
    void MakeTileObjectOnPos(Vector2Int pos, TileObjectInfo info)
    {
        RemovePositionObjects(pos);

        MakeTileObject(info, pos);
    }

    /// <summary>
    /// An empty tile or an object of type None, Destination or UnderPass becomes a Purple source
    /// with max 1. For example, a Pure source with max 1 becomes max 2 with the next water type,
    /// and one with max 6 is removed.
    /// </summary>
    void ConstructSourceTile(TileScript tile)
    {
        Debug.Log("Click Here " + tile.Pos);

        TileObjectInfo info = new TileObjectInfo();

        if (tile.TileObject == null)
        {
            info = new TileObjectInfo(tile.Pos, TileObjectType.WaterSource);
            info.SetParam("max", 1);
            info.SetParam("waterType", (int)(WaterType.Purple));
            MakeTileObjectOnPos(tile.Pos, info);
            return;
        }

        InteractType objectType = tile.TileObject.InteractType;

        bool make = false;
        switch (objectType)
        {
            case InteractType.None:
            case InteractType.Destination:
            case InteractType.UnderPass:
                info = new TileObjectInfo(tile.Pos, TileObjectType.WaterSource);
                info.SetParam("max", 1);
                info.SetParam("waterType", (int)(WaterType.Purple));
                make = true;
                break;

            case InteractType.Source:
                {
                    var source = (tile.TileObject as WaterSource);

                    // Source cycling: a Pure source with max above 5 is removed; a Pure source
                    // with max exactly 3 restarts as Purple with max 6; any other Pure source
                    // gains one max and advances its water type. Other sources only advance their
                    // water type and keep their max.
                    if (source.Max > 5 && source.WaterType == WaterType.Pure)
                    {
                        RemovePositionObjects(tile.Pos);
                        tile.TileObject = null;
                    }
                    else if (source.Max == 3 && source.WaterType == WaterType.Pure)
                    {
                        info = new TileObjectInfo(tile.Pos, TileObjectType.WaterSource);
                        info.SetParam("max", 6);
                        info.SetParam("waterType", (int)(WaterType.Purple));
                        make = true;
                    }
                    else
                    {
                        info = tile.TileObject.GenerateInfo();
                        make = true;
                        if (source.WaterType == WaterType.Pure)
                        {
                            info.SetParam("max", source.Max + 1);
                        }
                        info.SetParam("waterType", (int)(source.WaterType.Next()));
                    }
                }
                break;
        }

        if (make)
        {
            MakeTileObjectOnPos(tile.Pos, info);
        }
    }

    /// <summary>
    /// An empty tile or None placeholder becomes an underpass, and any underpass already standing
    /// at its NextPos is pointed back at it. A second click on an underpass turns its entrance
    /// right or removes it, then reconnects the tunnel paired with it. Other object types are left
    /// unchanged.
    /// </summary>
    void ConstructTunnelTile(TileScript tile)
    {
        UnderpassTile tunnel = null;
        Debug.Log("Click Here " + tile.Pos);

        if (tile.TileObject == null)
        {
            var info = new TileObjectInfo(tile.Pos, TileObjectType.UnderpassTile);
            MakeTileObject(info, tile.Pos);

            // tile.TileObject is read back right after MakeTileObject, so this relies on the new
            // object being attached to the clicked tile.
            tunnel = tile.TileObject as UnderpassTile;

            UnderpassTile partner;
            if (tileMap.TryGetUnderpassTileAt(tunnel.NextPos, out partner))
            {
                partner.SetNextPos(tile.Pos);
            }
            
            ReconnectTunnel(tunnel);
            return;
        }


        // Change
        var objectType = tile.TileObject.ObjectType;

        switch (objectType)
        {
            case TileObjectType.None:
            {
                RemovePositionObjects(tile.Pos);
                var info = new TileObjectInfo(tile.Pos, TileObjectType.UnderpassTile);
                MakeTileObject(info, tile.Pos);

                tunnel = tile.TileObject as UnderpassTile;

                UnderpassTile partner;
                if (tileMap.TryGetUnderpassTileAt(tunnel.NextPos, out partner))
                {
                    partner.SetNextPos(tile.Pos);
                }
            }
            break;
            case TileObjectType.UnderpassTile:
                {
                    tunnel = (tile.TileObject as UnderpassTile);
                    var dirFrom = tunnel.DirFrom.GetRight();
                    var nextPos = new Vector2Int(-1,-1);

                    // The tunnel entrance rotates one step right per click. Back at Up the tunnel
                    // is removed instead, which ends the cycle. nextPos is read before removal
                    // because the object is gone afterwards.
                    if (dirFrom == RoadDirection.Up)
                    {
                        nextPos = tunnel.NextPos;
                        tileMap.RemoveTileObjectAtIfExists(tunnel.Pos);
                        tunnel = null;
                    }
                    else
                    {
                        nextPos = tunnel.NextPos;
                        var info = tunnel.GenerateInfo();
                        info.SetParam("dirFrom", (int)dirFrom);
                        tunnel.Init(info, tunnel.Pos);
                        Debug.Log(dirFrom + " " + tunnel.DirFrom);

                    }

                    UnderpassTile partner;
                    // The existence check guards the lookup when the partner position is empty,
                    // which also covers the removal case where this tunnel is gone.
                    if (tileMap.TileObjectExistsAt(nextPos) && tileMap.TryGetUnderpassTileAt(nextPos, out partner))
                    {
                        ReconnectTunnel(partner);
                    }
                    break;

                    
                }
        }

        // Set only in the None and rotation paths, so a removed tunnel is not reconnected.
        if (tunnel != null)
        {
            ReconnectTunnel(tunnel);
        }
    }

    /// <summary>
    /// An empty tile gets a None placeholder and becomes type-1 obstacle in the same click. An
    /// obstacle steps to the next type and is removed once the type passes
    /// ResourceHolder.ObstacleCount. For example, with a count of 3, type 3 becomes 4 and is
    /// removed.
    /// </summary>
    void ConstructObstacleTile(TileScript tile)
    {
        Debug.Log("Click Here " + tile.Pos);

        if (tile.TileObject == null)
        {
            MakeNoneObject(tile.Pos);
        }

        TileObjectInfo info;
        if(tile.TileObject != null){
            // Info generated from an existing obstacle carries its other params, such as angle,
            // into the next type.
            info = tile.TileObject.GenerateInfo();
        }
        else{
            info = new TileObjectInfo(tile.Pos, TileObjectType.None);
        }
        
        var objectType = tile.TileObject.ObjectType;

        if (objectType == TileObjectType.Obstacle)
        {
            int obstacleType = info.GetParam("type");
            obstacleType++;
            if (obstacleType > ResourceHolder.ObstacleCount)
            {
                RemovePositionObjects(tile.Pos);
                return;
            }
            info.SetParam("type", obstacleType);
        }  
        else
        {
            info = new TileObjectInfo(tile.Pos, TileObjectType.Obstacle);
            info.SetParam("type", 1);
        }
        

        MakeTileObjectOnPos(tile.Pos, info);
    }

    /// <summary>
    /// Only obstacles rotate; every other object and empty tiles are ignored.
    /// </summary>
    void RotateTileObject(TileScript tile)
    {
        if(tile.TileObject == null){ return; }

        var info = tile.TileObject.GenerateInfo();
        
        var objectType = info.ObjectType;

        if (objectType == TileObjectType.Obstacle)
        {
            int angle = info.GetParam("angle");
            // Angles step by 90 and wrap only when above 360: 0 becomes 90, 270 becomes 360, and
            // 360 becomes 90, so after the first rotation the angle is always 90, 180, 270 or 360.
            angle += 90;

            if(angle > 360){
                angle -= 360;
            }
            
            info.SetParam("angle", angle);
        }  
        else
        {
            return;
        }

        MakeTileObjectOnPos(tile.Pos, info);
    }

    /// <summary>
    /// Every caller in this class ignores the returned flag.
    /// </summary>
    bool ReconnectTunnel(UnderpassTile tile)
    {
        return tileMap.TryReconnectTunnel(tile);
    }

    /// <summary>
    /// Pins the UI at the viewport point of the object's world position; setting both anchors to
    /// the same point makes the UI follow that spot and not stretch. It needs a main camera.
    /// </summary>
    void RepositionWaterUI(GameObject obj, WaterUI ui)
    {
        if(ui == null)
        {
            return;
        }

        Vector3 tilePosition = obj.transform.position;
        var uiRect = ui.GetComponent<RectTransform>();

        Vector3 pos = Camera.main.WorldToViewportPoint(tilePosition);

        uiRect.anchorMax = pos;
        uiRect.anchorMin = pos;
    }


    [Obsolete]
    public void SolveGame()
    {
    }

    /// <summary>
    /// Clears every tile object without refreshing the solution image.
    /// </summary>
    public void InvokeRemoveAll()
    {
        tileMap.RemoveAllTileObjects();
    }

    /// <summary>
    /// Each stage is loaded with its own serializer, so the editor's current data stays untouched;
    /// stages whose solution list is null or empty are logged.
    /// </summary>
    public void CheckChapterTableSolutions()
    {
        var stageNames = chapterTableStagesManager.Stages;
        foreach(var stageName in stageNames)
        {
            var serializer = new MapSerializer();

            var data = serializer.LoadMapInfo(stageName);
            if(data.SolutionList == null || data.SolutionList.Count == 0)
            {
                print($"Stage {stageName} doesn't have solution");
            }
        }
    }

    /// <summary>
    /// Checking is left to the StageValidChecker singleton, which is given the chapter table's
    /// stage names.
    /// </summary>
    public void CheckAllStagesValid()
    {
        var stageChecker = StageValidChecker.Instance;

        stageChecker.CheckAllStagesValid(chapterTableStagesManager.Stages);
    }
}
