/*
 * Runs one puzzle stage. It builds a TileMap from a map description, lets the player draw and
 * erase roads, runs a GameLogic simulation, and plays the GameActions it gets as a queue. It then
 * shows the clear or fail result and moves on to the next stage or back to the lobby. The order of
 * calls is fixed: Awake blocks tile taps, Start creates the TileMap and GameLogic, then StartStage
 * and LoadStage build the board and play the entry animation. The tutorial popup follows, and
 * closing it starts the game-start animation, which enables touch. Shared fields such as
 * isPlaying, needToSave, hintCount and clearItemUsed gate drawing, hints and saving. UI scripts
 * follow state changes through the VoidDel delegates, and progress is stored in
 * GlobalVariables.PlayerInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ECM.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Other scripts reach the scene's player through the static Instance property.
/// </summary>
public class GamePlayer : MonoBehaviour
{
    /// <summary>
    /// Filled through AddAction. ActionRoutine plays the entries in order once it starts right
    /// after tileMap.RunGame. ResetObjectState and UpdateAllTileIndicator empty the queue.
    /// </summary>
    [SerializeField]
    private Queue<GameAction> actionQueue = new Queue<GameAction>();

    public Transform ingameObjectsParent;
    public Sprite StartImage;
    public Sprite PauseImage;
    public TutorialPopup tutorialPopup;
    public HintPopup hintPopup;
    private GameLogic gameLogic;
    public Animation camAnim;
    public TileMap tileMap;
    public MapOuterManager outerManager;
    public WaterUI WaterUI;
    public Canvas MainCanvas;
    private bool isPlaying = false;
    private MapInfoBase mapInfo;
    public Image FadeImage;
    public GameObject stopButtonIndicator;
    public Animation backToLobbyButton;
    public Animation nextStageButton;
    public ItemButtonUI hintButton;
    public TextMeshProUGUI StageNameUI;

    private int starRoadCount = 0;
    /// <summary>
    /// Set by every DrawRoad call, even one the tile map refuses. It is cleared only after
    /// SaveRoadsIfNeed finishes without an exception.
    /// </summary>
    private bool needToSave = false;
    /// <summary>
    /// Makes ClearEndCoroutine start the lobby scene load only once. CloseStage also checks it.
    /// </summary>
    private bool alreadyLoadScene;

    /// <summary>
    /// Reset by each LoadStage. While true, hints are neither added nor regenerated, and
    /// SaveCurrentPathToUser stores nothing.
    /// </summary>
    private bool clearItemUsed = false;
    /// <summary>
    /// Counts how many SolutionList entries from the front have already been shown as hints. The
    /// next hint batch starts at this index.
    /// </summary>
    private int hintCount = 0;
    private bool isStar;

    private List<string> stageName = new List<string>()
    {
        "firststage", "fox_mixplz", "fox_notmixed", "fox_jumpsource", "zentroll_mix1",    "fox_33",
     "zentroll_zigzag",
     "fox_uturn", "zentroll_dontmix", "zentroll_center1",
    "zentroll_longway3", "zentroll_longway1", "zentroll_longway2",
    "zentroll_findenter", "cosmicstage",
    "zentroll_eight", "zentroll_hard"
    };

    /// <summary>
    /// Assigned in Awake, so the most recently awakened GamePlayer is the one returned.
    /// </summary>
    public static GamePlayer Instance { get; private set; }
    private GameAnimState gameAnimState;
    public float FadeTime = 0.5f;

    public TextAsset TestMapInfo;

    /// <summary>
    /// Holds the action ActionRoutine is waiting on, and null between actions.
    /// </summary>
    private GameAction currentAction;
    /// <summary>
    /// Once set, CloseStage ignores every later call.
    /// </summary>
    private bool isClosing = false;

    private void Awake()
    {
        Instance = this;
        // The speed mode chosen in an earlier session comes back.
        GlobalVariables.SpeedMode = (GlobalVariables.TruckSpeedMode)UserDataManager.GetInt(nameof(GlobalVariables.SpeedMode), (int)GlobalVariables.SpeedMode);
        FadeImage.GetComponent<Image>().enabled = true;
        // Tile-layer clicks are masked out of the camera's event mask, so tiles ignore taps until
        // the tutorial popup closes. The handler below restores the full mask with -1.
        Camera.main.eventMask = ~(1 << LayerMask.NameToLayer("Tile"));
        tutorialPopup.OnClosed += () =>
        {
            Camera.main.eventMask = -1;
            // Closing the tutorial is what moves the stage from the Tutorial state to GameStart,
            // which enables touch input.
            gameAnimState = GameAnimState.GameStart;
            StartCoroutine(GameAnimRoutine());
        };
    }
    private void OnDisable()
    {
    }

    private void OnDestroy()
    {
        // Drawn roads are written out when the scene unloads, but only if something changed since
        // the last successful save.
        SaveRoadsIfNeed();
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        SaveRoadsIfNeed();
    }

    public GlobalVariables.TruckSpeedMode speedMode
    {
        get => GlobalVariables.SpeedMode;
        // The value is mirrored into UserDataManager under the same key that Awake reads back on
        // the next launch.
        set
        {
            GlobalVariables.SpeedMode = value;
            UserDataManager.SetInt(nameof(GlobalVariables.SpeedMode), (int)value);
        }
    }


    /// <summary>
    /// Always the slow base time. Fast mode speeds play up through Time.timeScale instead.
    /// </summary>
    public float TruckMoveTime => GlobalVariables.TruckMoveTimeSlowBase; 

    /// <summary>
    /// False until a GameLogic exists.
    /// </summary>
    public bool IsGameClear => gameLogic != null && gameLogic.gameClear;

    /// <summary>
    /// Evaluates the current roads with the existing GameLogic. It starts no ActionRoutine and
    /// changes no UI or play state.
    /// </summary>
    public bool RunGameOnly()
    {
        tileMap.RunGame(gameLogic, true);
        return gameLogic.gameClear;
    }



    /// <summary>
    /// Tile taps are blocked during play. The simulation runs first, and ActionRoutine then plays
    /// whatever it queued.
    /// </summary>
    private void StartGamePlay()
    {
        isPlaying = true;
        Camera.main.eventMask = ~(1 << LayerMask.NameToLayer("Tile"));
        OnStartPlayUIDel();
        GamePlayEvents.StagePlay(GlobalVariables.SelectedChapterName, GlobalVariables.StageIndex);
        // Fast mode plays the whole simulation at three times normal speed. Slow mode plays at
        // normal speed.
        Time.timeScale = speedMode == GlobalVariables.TruckSpeedMode.Fast ? 3 : 1;
        tileMap.RunGame(gameLogic, true);
        StartCoroutine(ActionRoutine());

    }

    private void StopGamePlay()
    {
        isPlaying = false;

        ResetObjectState();
        ResetUI();

        Camera.main.eventMask = -1;

        // Stopping every coroutine also ends ActionRoutine and any running clear or fail sequence,
        // including GameFail's endless indicator blink. That is why the indicator is switched off
        // right after.
        StopAllCoroutines();
        GamePlayEvents.StageStop(GlobalVariables.SelectedChapterName, GlobalVariables.StageIndex);

        stopButtonIndicator.SetActive(false);

        Time.timeScale = 1f;

        OnStopPlayUIDel();

        OnResetBehaviourDel();
    }


    /// <summary>
    /// Returns early with no side effects when the requested state equals the current one.
    /// Otherwise it returns the resulting isPlaying.
    /// </summary>
    public bool ChangeGamePlayerTrigger(bool flag)
    {
        if (flag == isPlaying)
            return flag;

        if (flag)
        {
            StartGamePlay();
        }
        else
        {
            StopGamePlay();
        }

        return isPlaying;
    }

    public void PushLobbyButton()
    {
        AudioManager.Instance.PlayUIButtonClick();
        backToLobbyButton.Play("Btn_Active");
        BackToLobby();
    }

    private void BackToLobby()
    {
        // Leaving by the lobby button sets this flag to true. CloseStage sets it to false.
        GlobalVariables.EditorInGameSolutionCleared = true;
        SaveRoadsIfNeed();
        GamePlayEvents.StageComplete(GlobalVariables.SelectedChapterName, GlobalVariables.StageIndex);
        StartCoroutine(ClearEndCoroutine());
    }

    public void PushNextStageButton()
    {
        // On the last stage of the chapter, the button behaves like the lobby button. For example,
        // with 10 stages and StageIndex 9, 10 - 1 == 9, so BackToLobby runs.
        if (ChapterDataHolder.Instance.GetChapterData(GlobalVariables.SelectedChapterName).Stages.Count - 1 == GlobalVariables.StageIndex)
        {
            BackToLobby();
            return;
        }
        AudioManager.Instance.PlayUIButtonClick();
        nextStageButton.Play("Btn_Active");

        var cleartPanel = GameObject.FindObjectOfType<IngameClearPanelUI>();
        cleartPanel.HidePanel();

        AudioManager.Instance.PlayNextStage();

        // With StageFromLobby false, the next scene plays the sideways camera slide instead of the
        // lobby fade, and it does not restart the background music.
        GlobalVariables.StageFromLobby = false;
        SaveRoadsIfNeed();
        GamePlayEvents.StageComplete(GlobalVariables.SelectedChapterName, GlobalVariables.StageIndex);
        // The index is advanced before the Ingame scene reloads, so the new scene's Start loads
        // the following stage.
        GlobalVariables.StageIndex++;
        
        StartCoroutine(LoadNextStageCoroutine());
    }

    /// <summary>
    /// Preloads the Ingame scene with activation held back while the camera slides right. The slide
    /// direction is stored so the new scene's StageFromStageCamAnim continues the same motion from
    /// the opposite side.
    /// </summary>
    private IEnumerator LoadNextStageCoroutine()
    {


        // CameraMover is switched off so that only this loop positions the camera during the
        // slide.
        FindObjectOfType<CameraMover>().enabled = false;
        var scene = SceneManager.LoadSceneAsync("Ingame");
        scene.allowSceneActivation = false;

        var camDir = RoadDirection.Right;
        Vector3 dir = (Vector2)camDir.ToVector2Int();
        GlobalVariables.StageCamDirection = camDir;
        Camera cam = Camera.main;
        float timer = 0;
        Vector3 fromPos = cam.transform.localPosition;
        Vector3 toPos = fromPos + dir * s2sCamDistance;
        while (timer < s2sElapsedTime)
        {
            timer += Time.unscaledDeltaTime;
            // The curve 1 + sin((t - 1)·π/2) starts slowly and ends fast: t = 0 gives 0, t = 0.5
            // gives about 0.293, and t = 1 gives 1. Unscaled time keeps the duration unaffected by
            // fast mode.
            cam.transform.localPosition = Vector3.Lerp(fromPos, toPos, 1+Mathf.Sin((timer / s2sElapsedTime - 1) * Mathf.PI / 2));
            yield return null;
        }
        // The last frame can stop short of the target, so the camera is snapped to it before the
        // scene activates.
        cam.transform.localPosition = toPos;

        scene.allowSceneActivation = true;
    }

    /// <summary>
    /// Fades to opaque and zooms the orthographic size out toward 250 over 0.4 seconds of scaled
    /// time, using the same slow-start curve. Only then does it let the preloaded lobby or
    /// map-editor scene activate.
    /// </summary>
    private IEnumerator ClearEndCoroutine()
    {
        if (alreadyLoadScene)
        {
            yield break;
        }

        alreadyLoadScene = true;

        StartCoroutine(FadeOutAnim());
        AsyncOperation scene = LoadLobbyAsync();
        scene.allowSceneActivation = false;

        float timer = 0;
        float sSize = Camera.main.orthographicSize;
        float dSize = 250;
        var _sElepsedTime = 0.4f;
        while (timer < _sElepsedTime)
        {
            timer += Time.deltaTime;
            Camera.main.orthographicSize = Mathf.Lerp(sSize, dSize, 1 + Mathf.Sin((timer / _sElepsedTime - 1) * Mathf.PI / 2));
            yield return null;
        }

        scene.allowSceneActivation = true;
         
    }

    /// <summary>
    /// Toggles between Slow and Fast, applies the time scale at once, and returns true when the new
    /// mode is Fast. Any other mode returns false and changes nothing.
    /// </summary>
    public bool ChangeTruckSpeed()
    {
        switch (speedMode)
        {
            case GlobalVariables.TruckSpeedMode.Slow:
                speedMode = GlobalVariables.TruckSpeedMode.Fast;
                Time.timeScale = 3;
                return true;
            case GlobalVariables.TruckSpeedMode.Fast:
                speedMode = GlobalVariables.TruckSpeedMode.Slow;
                Time.timeScale = 1;
                return false;
            default:
                return false;
        }
    }


    /// <summary>
    /// If play is running, the play button UI is toggled first. Then the completion state, object
    /// state and drawn roads are reset, and the hint roads are rebuilt after the roads reset.
    /// </summary>
    public void ResetGamePlay()
    {
        if (isPlaying)
        {
            FindObjectOfType<GamePlayButtonUI>().ChangeGamePlayState();
        }
        
        isPlaying = false;
        tileMap.ResetBehaviourComplete();
        ResetObjectState();
        tileMap.ResetRoads();
        ResetUI();
        ReGenerateHint();
        Camera.main.eventMask = -1;
        GamePlayEvents.ResetPlay(GlobalVariables.SelectedChapterName, GlobalVariables.StageIndex);
        OnResetBehaviourDel();
    }

    public void ResetObjectState()
    {
        tileMap.ResetObjectState();
        // Pending actions are dropped together with the object state so that a later run starts
        // from an empty queue.
        actionQueue.Clear();
    }

    /// <summary>
    /// Always restores normal time scale. Passing false skips OnStopPlayUIDel. LoadStage does this
    /// on the first RealGame load, because GameStartAnimRoutine invokes that delegate itself later.
    /// </summary>
    public void ResetUI(bool showBottomPanel = true)
    {
        Time.timeScale = 1;
        if (showBottomPanel)
        {
            OnStopPlayUIDel();
        }
        OnResetUIDel();
        UpdateAllUIState();
    }

    private void Start()
    {
        HideNextStageButtonIfLastStage();
        // InitGamePlayer must run before StartStage, because it creates the TileMap and GameLogic
        // that LoadStage uses.
        InitGamePlayer();
        StartStage();
    }

    void HideNextStageButtonIfLastStage()
    {
        var selectedData = ChapterDataHolder.Instance.GetChapterData(GlobalVariables.SelectedChapterName);
        // When the chapter or its stage list is missing, the next-stage button stays as it is.
        if(selectedData == null || selectedData.Stages == null)
        {
            return;
        }

        if(selectedData.Stages.Count -1 == GlobalVariables.StageIndex)
        {
            nextStageButton.gameObject.SetActive(false);
        }

    }

    public void StartStage()
    {
        // Touch stays off until GameStartAnimRoutine turns it back on after the entry animation
        // and tutorial.
        InputManager.Instance.touchEnable = false;
        // Sandbox maps load straight from EditorMapInfo with isStart false. Real games look the
        // stage up by chapter and index with isStart true. Any other mode loads nothing.
        switch (GlobalVariables.CurrentGameMode)
        {
            case GlobalVariables.GameMode.SandBoxMap:
                mapInfo = GlobalVariables.EditorMapInfo;
                LoadStage(false);
                break;
            case GlobalVariables.GameMode.RealGame:
                LoadStage(GlobalVariables.SelectedChapterName, GlobalVariables.StageIndex, true);
                break;
        }
    }


    private void InitGamePlayer()
    {
        MapGenerator.mainCanvas = MainCanvas;
        tileMap = new TileMap();
        gameLogic = new GameLogic();
    }

    /// <summary>
    /// Fits the camera to the map from its width and height. For a 5×5 map, bW = 7.709 and bH =
    /// 5.848, both fits are 5.0, and the size is 100. For an 8×4 map, fitW ≈ 6.40 beats fitH ≈
    /// 5.31, giving about 127.9.
    /// </summary>
    private void CaculateCameraSize()
    {
        float bW = 0.9234f * mapInfo.MapWidth + 0.6184f * mapInfo.MapHeight;
        float bH = 0.3838f * mapInfo.MapWidth + 0.7858f * mapInfo.MapHeight;
        float fitW = bW / 1.5418f;
        float fitH = bH / 1.1696f;
        float finalSize = Mathf.Max(fitW, fitH);
        Camera.main.orthographicSize = 20f * finalSize;
    }

    private void LoadStage(bool isStart = false)
    {
        isPlaying = false;
        clearItemUsed = false;
        Camera.main.eventMask = -1;
        CaculateCameraSize();
        // The board is rebuilt in order: old tiles are destroyed, then grid and outer tiles,
        // objects, and start and end roads. Decoration is spawned last, since SpawnOuter may
        // measure the colliders of the tiles just created.
        tileMap.DestroyAllTiles();
        tileMap.InitTiles(mapInfo);
        tileMap.AddOuterTileIntoTiles();
        tileMap.InitTileObjects(mapInfo.TileObjects);
        tileMap.GenerateStartEndRoad();
        SpawnOuter();

        var isMainChapter = ChapterDataHolder.Instance.MainChapterNameList.Contains(GlobalVariables.SelectedChapterName); 

        // Background music restarts only when the stage is entered from the lobby. Stage-to-stage
        // moves keep the current track.
        if (GlobalVariables.StageFromLobby)
        {
            if (isMainChapter)
            {
                AudioManager.Instance.PlayMainBGM();
            }
            else
            {
                AudioManager.Instance.PlayPrimeBGM();
            }
        }

        GlobalVariables.GameHeight = mapInfo.MapHeight;
        GlobalVariables.GameWidth = mapInfo.MapWidth;

        starRoadCount = mapInfo.StarRoadCount;
        if (starRoadCount != 0)
        {
            StarImageOff();
        }
        GamePlayEvents.ScreenView(isMainChapter ? GamePlayEvents.eScreen.Stage : GamePlayEvents.eScreen.PrimeStage, GlobalVariables.SelectedChapterName, GlobalVariables.StageIndex);

        if (GlobalVariables.CurrentGameMode == GlobalVariables.GameMode.SandBoxMap)
        {
            if (GlobalVariables.EditorMapInfo.SolutionList != null)
            {
                // Editor solution entries are turned into RoadData with the same position and the
                // same entry and exit directions.
                LoadUserSolution(GlobalVariables.EditorMapInfo.SolutionList.Select(s => new RoadData(s.pos.x, s.pos.y, s.dirFrom, s.dirTo)).ToList());
            }
        }
        else
        {
            // Saved player paths are keyed by the lower-cased stage name, the same key
            // SaveRoadsIfNeed and SaveCurrentPathToUser write.
            if (GlobalVariables.PlayerInfo.stageUserSolution.ContainsKey(mapInfo.StageName.ToLower()))
            {
                LoadUserSolution(GlobalVariables.PlayerInfo.stageUserSolution[mapInfo.StageName.ToLower()].RoadDatas);
            }
        }
        // A fresh GameLogic evaluates the restored roads. ResetObjectState then drops any actions
        // that run queued, so nothing plays until the player starts.
        gameLogic = new GameLogic();
        tileMap.RunGame(gameLogic, true);
        ResetObjectState();
        ResetUI(!isStart);

        gameAnimState = GameAnimState.EnterAnim;
        StartCoroutine(GameAnimRoutine());
        UpdateAllUIState();
        OnResetBehaviourDel();
    }

    void SpawnOuter()
    {
        if(GlobalVariables.CurrentGameMode == GlobalVariables.GameMode.SandBoxMap)
        {
            return;
        }

        bool isMainChapter = ChapterDataHolder.Instance.MainChapterNameList.Contains(GlobalVariables.SelectedChapterName);
        var currChapterName = GlobalVariables.SelectedChapterName; 
        // Main chapters are located by list position. Prime chapters are located by their position
        // among the values of PrimeChapterNameDic.
        int currentChapterIndex = isMainChapter ? ChapterDataHolder.Instance.MainChapterNameList.IndexOf(currChapterName) : ChapterDataHolder.Instance.PrimeChapterNameDic.Values.IndexOf(s => s == currChapterName);

        // The prefab tables are indexed as [0 for main, 1 for prime][chapter][stage]. A stage
        // without a flagged prefab gets random objects placed around the board's bounds.
        if(GlobalVariables.OuterPrefabExists[isMainChapter ? 0 : 1][currentChapterIndex][GlobalVariables.StageIndex])
        {
            MapOuterObject outerPrefab = GlobalVariables.OuterPrefabs[isMainChapter ? 0 : 1][currentChapterIndex][GlobalVariables.StageIndex];
            outerManager.SpawnObj(outerPrefab);
        }
        else
        {
                outerManager.SpawnRandomObjs(CalcStageBounds());
        }
    }

    public Bounds CalcStageBounds()
    {
        // A default Bounds sits at the origin with zero size, so the result always includes the
        // origin. With no colliders, it stays a zero-size box there.
        var bounds = new Bounds();
        foreach (var co in ingameObjectsParent.GetComponentsInChildren<Collider>())
        {
            bounds.Encapsulate(co.bounds);
        }
        return bounds;
    }

    /// <summary>
    /// Each RoadData names one tile and its entry and exit directions. A segment is drawn from the
    /// entry neighbour into the tile, and another from the tile to the exit neighbour. A None
    /// direction skips that side.
    /// </summary>
    private void LoadUserSolution(List<RoadData> datas)
    {
        try
        {
            for (int i = 0; i < datas.Count; i++)
            {
                var data = datas[i];

                var pos = new Vector2Int(data.x, data.y);
                if (data.dirFrom != RoadDirection.None)
                {
                    var prevPos = pos + data.dirFrom.ToVector2Int();
                    // needUpdate is false so the UI refreshes only once after all entries are
                    // drawn.
                    DrawRoadWithoutsave(pos, prevPos, false);
                }
                if (data.dirTo != RoadDirection.None)
                {
                    var prevPos = pos + data.dirTo.ToVector2Int();
                    DrawRoadWithoutsave(prevPos, pos, false);
                }
            }
        }
        catch
        {
            // Any exception while replaying the saved path hands control to ResetGamePlay.
            ResetGamePlay();
        }
        UpdateAllUIState();
    }

    [Obsolete]
    private void StarImageOn()
    {
    }
    [Obsolete]
    private void StarImageOff()
    {
    }

    [Obsolete]
    private void ImmediateClear()
    {
        if (isPlaying)
            return;
        if (!InputManager.Instance.touchEnable)
            return;
        if (clearItemUsed)
        {
            return;
        }
        clearItemUsed = true;

        StartCoroutine(ImmediateClearAnim());
    }

    /// <summary>
    /// Returns true when an item was used or, with none in stock, when the hint popup was opened
    /// instead. Returns false when the use was refused or nothing happened.
    /// </summary>
    public bool ClickUseItemButton(PlayerItem item)
    {
        if (GlobalVariables.PlayerInfo.GetItem(item) <= 0)
        {
            ShowHintPopup();
            return true;
        } 

        switch (item)
        {
            case PlayerItem.Hint:
                var hintAdded = TryAddHintIfCan();
                // The hint event is reported whether or not any hint was actually added.
                GamePlayEvents.HintPlay(GlobalVariables.SelectedChapterName, GlobalVariables.StageIndex, hintAdded);

                if (!hintAdded)
                    return false;
                break;
            case PlayerItem.Clear:
                ImmediateClear();
                // ImmediateClearAnim is retired and clears nothing, so the item is kept.
                return false;
            default:
                return false;
        }
        // An item is taken only after a use that was accepted.
        GlobalVariables.PlayerInfo.UseItem(item);
        GlobalVariables.PlayerInfo.SaveItems();
        return true;
    }

    void ShowHintPopup()
    {
        hintPopup.Open();
    }

    /// <summary>
    /// Grants one Hint item, plays the button animation, and saves the item counts.
    /// </summary>
    public void AddOneHint()
    {
        hintButton.PlayAnim();
        GlobalVariables.PlayerInfo.AddItem(PlayerItem.Hint, 1);
        GlobalVariables.PlayerInfo.SaveItems();
    }
    /// <summary>
    /// Hints are refused during play, while touch is disabled, after the clear item, when the map
    /// has no solution, or when every solution road is already shown.
    /// </summary>
    private bool TryAddHintIfCan()
    {
        if (isPlaying)
            return false;
        if (!InputManager.Instance.touchEnable)
            return false;
        if (clearItemUsed)
            return false;
        if (mapInfo.SolutionList == null || mapInfo.SolutionList.Count == 0)
            return false;
        if (mapInfo.SolutionList.Count <= hintCount)
            return false;

        // Hint count per use is half the solution, clamped to at least 10 and at most 15, and
        // never more than the roads still hidden. With 40 roads and none shown, half is 20, so 15
        // are shown. With 12 roads, half is 6, raised to 10. With 3 left, 3 are shown.
        int half = (int)(mapInfo.SolutionList.Count * 0.5f);
        const int MIN = 10;
        const int MAX = 15;
        int left = mapInfo.SolutionList.Count - hintCount;

        int hintCnt = Mathf.Max(half, MIN);
        hintCnt = Mathf.Min(hintCnt, MAX);
        hintCnt = Mathf.Min(hintCnt, left);

        AudioManager.Instance.PlayUIButtonClick();
        CreateHintWithAnimation(hintCnt);

        SaveCurrentPathToUser();
        return true;
    }

    /// <summary>
    /// The full solution length, including roads already shown as hints.
    /// </summary>
    public int SolutionCount => mapInfo.SolutionList.Count;

    /// <summary>
    /// Shows every remaining solution road at once. With none left, the loop runs zero times.
    /// </summary>
    public void AddAllHints()
    {
        CreateHintWithAnimation(mapInfo.SolutionList.Count - hintCount);
    }

    public float hintRoadDelay = 0.4f;
    /// <summary>
    /// Takes the next cnt solution entries from hintCount on. Each road's reveal is delayed by its
    /// position times hintRoadDelay. With cnt 3 and a delay of 0.4, they appear after 0, 0.4 and
    /// 0.8 seconds, and only the last one is flagged.
    /// </summary>
    private void CreateHintWithAnimation(int cnt)
    {
        int index = 0;
        for (int i = hintCount; i < hintCount + cnt; i++)
        {
            SolutionRoad solutionRoad = mapInfo.SolutionList[i];
            Action doAction;
            tileMap.AddHintRoad(solutionRoad, index == cnt - 1, out doAction);
            StartCoroutine(BeginOffsetCoroutine(doAction, index * hintRoadDelay));
            index++;
        }
        // hintCount advances as soon as the reveals are scheduled, before any of them has played.
        hintCount += cnt;
        UpdateAllUIState();
    }

    private IEnumerator BeginOffsetCoroutine(Action action, float delay)
    {
        yield return new WaitForSeconds(delay);
        action();
    }

    private void ReGenerateHint()
    {
        if (clearItemUsed)
            return;
        tileMap.ReGenerateHintRoads();
        UpdateAllUIState();
    }

    [Obsolete]
    private IEnumerator ImmediateClearAnim()
    {
        yield break;
    }

    /// <summary>
    /// Only EnterAnim and GameStart have a sequence. Any other state finishes after one frame.
    /// </summary>
    private IEnumerator GameAnimRoutine()
    {
        switch (gameAnimState)
        {
            case GameAnimState.EnterAnim:
                yield return StartCoroutine(TruckEnterAnimRoutine());
                break;
            case GameAnimState.GameStart:
                yield return StartCoroutine(GameStartAnimRoutine());
                break;
        }
        yield return null;
    }


    /// <summary>
    /// Alpha goes from 1 to 0 over FadeTime of scaled time and is then pinned at exactly 0.
    /// FadeOutAnim below does the reverse and ends at 1.
    /// </summary>
    private IEnumerator FadeInAnim()
    {
        float _timer = 0.0f;
        var cc = FadeImage.color;
        while (FadeTime > _timer)
        {
            _timer += Time.deltaTime;
            cc.a = Mathf.Lerp(1, 0, _timer / FadeTime);
            FadeImage.color = cc;
            yield return null;
        }
        cc.a = 0;
        FadeImage.color = cc;
    }


    private IEnumerator FadeOutAnim()
    {
        float _timer = 0.0f;
        var cc = FadeImage.color;
        while (FadeTime > _timer)
        {
            _timer += Time.deltaTime;
            cc.a = Mathf.Lerp(0, 1, _timer / FadeTime);
            FadeImage.color = cc;
            yield return null;
        }

        cc.a = 1;
        FadeImage.color = cc;
    }

    /// <summary>
    /// The new scene's half of the stage-to-stage slide, with a fast start and slow end of
    /// sin(t·π/2). Going Right with distance 700, x runs from -700 to 0 and is about -205 halfway
    /// through. Only x moves.
    /// </summary>
    IEnumerator StageFromStageCamAnim()
    {
        var camMover = InputManager.Instance.GetComponent<CameraMover>();
        var toDir = (Vector2)GlobalVariables.StageCamDirection.ToVector2Int();
        Camera cam = Camera.main;
        float timer = 0;
        float toX = 0;
        float fromX = toX - toDir.x * s2sCamDistance;
        while (timer < s2sElapsedTime)
        {
            timer += Time.unscaledDeltaTime;
            float step = Mathf.Lerp(fromX, toX, Mathf.Sin((timer / s2sElapsedTime) * Mathf.PI / 2));
            cam.transform.localPosition = new Vector3(step, cam.transform.localPosition.y, 0);
            camMover.MoveCam(false, true);
            yield return null;
        }
        cam.transform.localPosition = new Vector3(toX, cam.transform.localPosition.y, 0);
        InputManager.Instance.GetComponent<CameraMover>().ResetVelocity();
    }

    private IEnumerator TruckEnterAnimRoutine( )
    {
        if (GlobalVariables.StageFromLobby)
        {
            camAnim.Play();
            StartCoroutine(FadeInAnim());
        }else
        {
            StartCoroutine(StageFromStageCamAnim());
            FadeImage.color = Color.clear;
        }
        // The routine waits only for the truck landing. The camera and fade coroutines may still
        // be running when the tutorial opens.
        yield return StartCoroutine(tileMap.truck.Behaviour.LandingTruck());

        tutorialPopup.Open();
        // Stays in Tutorial until the popup's OnClosed handler set in Awake switches to GameStart.
        gameAnimState = GameAnimState.Tutorial;

        yield return null;
    }

    private IEnumerator GameStartAnimRoutine()
    {
        InputManager.Instance.touchEnable = true;

        var primeIndex = ChapterDataHolder.Instance.PrimeChapterNameDic.Values.IndexOf(s => s == GlobalVariables.SelectedChapterName);
        var mainIndex = ChapterDataHolder.Instance.MainChapterNameList.IndexOf(GlobalVariables.SelectedChapterName);
        var stageIndex = GlobalVariables.StageIndex;
        
        int bubbleChapterIndex = 1;
        int bubbleStageIndex = 4;
        // The truck capacity bubble appears for prime chapters from index 1, for main chapters
        // after index 1, and in main chapter 1 from stage index 4. So main chapter 1 stage 3 shows
        // nothing and stage 4 shows it. Chapter 0 never does.
        if ((mainIndex == -1 && primeIndex >= bubbleChapterIndex) || (mainIndex > bubbleChapterIndex || (mainIndex == bubbleChapterIndex && stageIndex >= bubbleStageIndex)))
        {
            IngameUIManager.Instance.ShowTruckBubble(tileMap.truck.WaterHolder.Max.ToString());
            yield return new WaitForSeconds(2f);
            IngameUIManager.Instance.ShowTruckMaxBox(tileMap.truck.WaterHolder.Max);
        }

        // Brings up the stop-play UI that ResetUI skipped on the first load.
        OnStopPlayUIDel?.Invoke();
        yield return null;
    }

    private IEnumerator TimeMachineCoroutine()
    {
        Time.timeScale = 30;
        while (gameAnimState == GameAnimState.EnterAnim)
        {
            yield return null;
        }
        Time.timeScale = 1;
    }

    private void LoadStage(string chapterName, int stageIndex, bool isStart = false)
    {
        MapSerializer maps = new MapSerializer();
        if (TestMapInfo != null)
        {
            maps.LoadMapInfo(TestMapInfo.name);
            mapInfo = maps.Info;
            LoadStage(isStart);
            return;
        }

        ChapterData selectedChapData = ChapterDataHolder.Instance.GetChapterData(chapterName);
        // An unknown chapter sends the player back to the lobby or map editor.
        if(selectedChapData == null)
        {
            LoadLobby();
            return;
        }

        StageInData data = selectedChapData.Stages[stageIndex];

        maps.LoadMapInfo(data.Name);

        // The stage number shown is one-based, so stageIndex 2 is shown as the chapter nickname
        // followed by 3.
        StageNameUI.text = $"{selectedChapData.ChapterNickname} {stageIndex + 1}";

        mapInfo = maps.Info;
        LoadStage(isStart);

        // After LoadStage's own run, the game is run once more with the flag set to false. Then
        // the road UI listeners are notified.
        tileMap.RunGame(gameLogic, false);

        LogicUIUpdateDel?.Invoke();
    }
    private void LoadMainStage(int chapterIndex, int stageIndex)
    {
        MapSerializer maps = new MapSerializer();
        if (TestMapInfo != null)
        {
            maps.LoadMapInfo(TestMapInfo.name);
            mapInfo = maps.Info;
            LoadStage();
            return;
        }


        if (chapterIndex <0 || ChapterDataHolder.Instance.MainChapterCount <= chapterIndex
            || ChapterDataHolder.Instance.GetMainChapterData(chapterIndex).Stages.Count <= stageIndex)
        {
            LoadLobby();
            return;
        }

        
        var name = ChapterDataHolder.Instance.GetMainChapterData(chapterIndex).Stages[stageIndex].Name;


        maps.LoadMapInfo(name);
        StageNameUI.text = $"{ChapterDataHolder.Instance.GetMainChapterData(chapterIndex).ChapterNickname} {stageIndex + 1}";

        mapInfo = maps.Info;
        LoadStage();
    }

    public RoadTile GetRoadOnPos(Vector2Int pos)
    {
        return tileMap.GetRoadAt(pos);
    }

    public IMovableTile GetMovableTileOnPos(Vector2Int pos)
    {
        return tileMap.GetMovableTileAt(pos);
    }

    /// <summary>
    /// The path is stored even when the draw was refused.
    /// </summary>
    public bool DrawRoadWithSave(Vector2Int pos, Vector2Int prevPos)
    {
        var res = DrawRoad(pos, prevPos, true);
        SaveCurrentPathToUser();

        return res;
    }

    public void SaveCurrentPathToUser()
    {
        // This only calls SetUserStageSolution. SaveUserSolution is called from SaveRoadsIfNeed.
        if (!clearItemUsed)
        {
            GlobalVariables.PlayerInfo.SetUserStageSolution(mapInfo.StageName.ToLower(), tileMap.GetCurrentUserSolution());
        } 
    }

    /// <summary>
    /// Drawing during play first toggles play off through the play button UI. If either position
    /// has no tile, nothing is drawn, false is returned, and needToSave stays unchanged.
    /// </summary>
    public bool DrawRoadWithoutsave(Vector2Int pos, Vector2Int prevPos, bool needUpdate = true)
    {
        if (isPlaying)
        {
            FindObjectOfType<GamePlayButtonUI>().ChangeGamePlayState();
        }
        if (!tileMap.TileExistsAt(pos))
            return false;
        if (!tileMap.TileExistsAt(prevPos))
            return false;

        return DrawRoad(pos, prevPos, needUpdate);
    }

    private bool DrawRoad(Vector2Int pos, Vector2Int prevPos, bool needUpdate = true)
    {
        var res = tileMap.DrawRoad(pos, prevPos);
        if (res && needUpdate)
        {
            UpdateAllUIState();
        }

        needToSave = true;
        return res;
    }

    /// <summary>
    /// Tile indicators are refreshed from the current GameLogic first, then the road UI listeners
    /// are notified.
    /// </summary>
    private void UpdateAllUIState()
    {
        UpdateAllTileIndicator();
        UpdateRoadUI();
    }

    public bool DisconnectRoadWithoutSave(IMovableTile curr, IMovableTile prev)
    {
        return DisconnectRoad(curr, prev);
    }
    /// <summary>
    /// Looks at the tiles one step away from both tiles, in the direction opposite to the one from
    /// curr towards prev. If either is a hint road, the disconnect is refused. Otherwise both sides
    /// are unlinked only if they are actually connected.
    /// </summary>
    private bool DisconnectRoad(IMovableTile curr, IMovableTile prev)
    {
        var prevDir = RoadDirectionExtension.GetDirectionPosTo(curr.GetPos(), prev.GetPos()).Opposite();
        var dest1 = tileMap.GetDestTileAt(curr.GetPos(), prevDir);
        var dest2 = tileMap.GetDestTileAt(prev.GetPos(), prevDir);

        if (dest1 is RoadTile road1 && road1.IsHintRoad || dest2 is RoadTile road2 && road2.IsHintRoad)
            return false;

        if (curr.IsConnectWith(prev))
        {
            curr.Disconnect(prev);
            prev.Disconnect(curr);
            UpdateAllUIState();
            return true;
        }
        return false;
    }
    private void UpdateAllTileIndicator()
    {
        tileMap.UpdateAllTileIndicators(gameLogic);
        // Refreshing indicators also empties the pending action queue.
        actionQueue.Clear();
    }
    public delegate void VoidDel();

    /// <summary>
    /// Each delegate starts as an empty delegate, so it can be called before anything subscribes.
    /// </summary>
    public VoidDel LogicUIUpdateDel = delegate () { };
    public VoidDel OnStartPlayUIDel = delegate () { };
    public VoidDel OnStopPlayUIDel = delegate () { };
    public VoidDel OnClearUIDel = delegate () { };
    public VoidDel OnResetUIDel = delegate () { };
    public VoidDel OnResetBehaviourDel = delegate () { };

    /// <summary>
    /// Seconds of unscaled time for each half of the stage-to-stage camera slide, and the slide
    /// distance in local camera units.
    /// </summary>
    public float s2sElapsedTime = 0.8f;
    public int s2sCamDistance = 700;
    /// <summary>
    /// Shared by all column coroutines. FlipTiles resets it to 0.25, and each visited cell adds
    /// 0.0195, so a 5×5 board ends at about 0.7375. Columns run at the same time, so their
    /// increments interleave.
    /// </summary>
    private float pitch = 1f;


    public IEnumerator GameClear()
    {
        Time.timeScale = 1f;
        OnClearUIDel();
        IngameUIManager.Instance.ShowTruckBubbleOnClear();
        // Real games record the clear and save all player data. Sandbox maps keep the winning path
        // as a solution list instead.
        if(GlobalVariables.CurrentGameMode == GlobalVariables.GameMode.RealGame)
        {
            GlobalVariables.PlayerInfo.ClearStage(mapInfo);
            GlobalVariables.PlayerInfo.SaveAllPlayerData();
        }
        else if(GlobalVariables.CurrentGameMode == GlobalVariables.GameMode.SandBoxMap)
        {
            GlobalVariables.SolutionRoad = MakeRoadToSolutionRoad();
        }
        StartCoroutine(FlipTiles());
        // The tile flips get a 1.5-second head start before the truck launches.
        yield return new WaitForSeconds(1.5f);
        StartCoroutine(tileMap.truck.Behaviour.LaunchTruck());
        yield return null;
    }

    private IEnumerator FlipTiles()
    {
        pitch = 0.25f;
        // Each column starts after a random gap of 0.02 to 0.14 seconds, and each column walks its
        // cells with similar random gaps.
        for (int x = 0; x < tileMap.width; ++x)
        {
            StartCoroutine(FlipColumnCoroutine(x));
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.02f, 0.14f));
        }
    }

    private IEnumerator FlipColumnCoroutine(int x)
    {
        for (int y = 0; y < tileMap.height; ++y)
        {
            TileScript current = tileMap.GetTileAt(new Vector2Int(x,y));
            // Water sources flip and also swap in their platform clips. Underpasses flip their
            // behaviour's overlay. Obstacles are not flipped, though the pitch still rises for
            // them.
            if (current.TileObject is WaterSource water)
            {
                var wsb = water.Behaviour as WaterSourceBehaviour;
                current.GetComponent<FlipOverlay>().Flip(current.flipOverlay, pitch);
                current.GetComponent<FlipOverlay>().FlipResource(wsb.platformClips);
            }
            else if(current.TileObject is UnderpassTile underTile)
            {
                var ut = underTile.Behaviour as UnderpassTileBehaviour;
                current.GetComponent<FlipOverlay>().Flip(ut.flipOverlay, pitch); 
            }
            else if (!(current.TileObject is ObstacleObject))
            {
                current.GetComponent<FlipOverlay>().Flip(current.flipOverlay, pitch);
            }
            pitch += 0.0195f;
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.02f, 0.14f));
        }
    }

    public IEnumerator GameFail()
    {
        StartCoroutine(tileMap.truck.Behaviour.FailAnim());
        tileMap.FailHighlightAllFailedDests();
        HandleAchievement();
        // The hint blink after a failure plays only on the first stage of the first main chapter.
        if (ChapterDataHolder.Instance.MainChapterNameList.IndexOf(GlobalVariables.SelectedChapterName) != 0)
            yield break;
        if (GlobalVariables.StageIndex != 0)
            yield break;
        yield return new WaitForSeconds(2f);
        bool glow = true;
        // The stop-button indicator toggles every second until StopGamePlay stops all coroutines
        // and hides it.
        while (true)
        {
            stopButtonIndicator.SetActive(glow);
            glow = !glow;
            yield return new WaitForSeconds(1f);
        }
    }
    private void HandleAchievement()
    {
        // Misdelivery is reported when the truck ended in the right place but a destination is not
        // full. Cul-de-sac is reported for the reverse. Both flags or neither report nothing.
        if (!(gameLogic.TruckWrongPos) && gameLogic.DestNotFull)
        {
            GamePlayEvents.ReportAchievement(GamePlayEvents.eAchievement.Misdelivery);
        }
        if (gameLogic.TruckWrongPos && !(gameLogic.DestNotFull))
        {
            GamePlayEvents.ReportAchievement(GamePlayEvents.eAchievement.Cul_de_sac);
        }
    }

    private List<SolutionRoad> MakeRoadToSolutionRoad()
    {
        List<SolutionRoad> roadList = new List<SolutionRoad>();

        // Copies the evaluated path in GameLogic's RoadPathList order.
        for(int i =0; i < gameLogic.RoadPathList.Count; i++)
        {
            var road = gameLogic.RoadPathList[i];
            SolutionRoad solution = new SolutionRoad(road.Pos, road.DirFrom, road.DirTo);
            roadList.Add(solution);
        }

        return roadList;
    }


    public void LoadNextStage()
    {
        // Sandbox maps go back to the map editor scene. Real games load the next index in the same
        // scene.
        if (GlobalVariables.CurrentGameMode == GlobalVariables.GameMode.SandBoxMap)
        {
            SceneManager.LoadScene("MapGenerate");
            return;
        }
        GlobalVariables.StageIndex++;
        StartStage();
    }

    /// <summary>
    /// Starts each action's Run coroutine and moves to the next one once AllowNextAction turns
    /// true, so consecutive actions may overlap. When the queue is empty, gameLogic.gameClear
    /// decides between clear and fail, and the routine ends.
    /// </summary>
    private IEnumerator ActionRoutine()
    {
        while (true)
        {
            if (actionQueue.Count == 0)
            {
                if (gameLogic.gameClear)
                {
                    AudioManager.Instance.PlayGameClear();
                    StartCoroutine(GameClear());
                }
                else
                {
                    AudioManager.Instance.PlayGameFail();
                    StartCoroutine(GameFail());
                }
                yield break;
            }

            currentAction = actionQueue.Dequeue();
            StartCoroutine(currentAction.Run());
            while (!currentAction.AllowNextAction)
            {
                yield return null;
            }
            currentAction = null;
        }
    }

    public void AddAction(GameAction action)
    {
        actionQueue.Enqueue(action);
    }

    public bool IsStar => isStar;

    public void CloseStage()
    {
        // Once a button has started the scene load, closing would stop it halfway.
        if (isClosing || alreadyLoadScene)
            return;
        isClosing = true;
        AudioManager.Instance.PlayUIButtonClick();
        // Stopping all coroutines halts play and any animation before the exit sequence starts.
        StopAllCoroutines();
        Time.timeScale = 1;
        GlobalVariables.EditorInGameSolutionCleared = false;
        SaveRoadsIfNeed();
        // Give-up is reported only when the stage has not been cleared, including when no
        // GameLogic exists yet.
        if(gameLogic == null || !gameLogic.gameClear)
        {
            GamePlayEvents.StageGiveup(GlobalVariables.SelectedChapterName, GlobalVariables.StageIndex);
        }
        StartCoroutine(ClearEndCoroutine());
    }

    /// <summary>
    /// Loads synchronously, choosing the map editor for sandbox maps and the lobby otherwise.
    /// </summary>
    private void LoadLobby()
    {
        if (GlobalVariables.CurrentGameMode == GlobalVariables.GameMode.SandBoxMap)
        {
            SceneManager.LoadScene("MapGenerate");
            return;
        }
        SceneManager.LoadScene("LobbyScene");
    }

    /// <summary>
    /// Starts the load with activation held back. ClearEndCoroutine releases it after its zoom.
    /// </summary>
    private AsyncOperation LoadLobbyAsync()
    {
        AsyncOperation async;
        if (GlobalVariables.CurrentGameMode == GlobalVariables.GameMode.SandBoxMap)
        {
            async = SceneManager.LoadSceneAsync("MapGenerate");
        }
        else
        {
            async = SceneManager.LoadSceneAsync("LobbyScene");
        }
        StartCoroutine(LoadLobbyAsyncInner(async));
        return async;
    }

    private IEnumerator LoadLobbyAsyncInner(AsyncOperation async)
    {
        async.allowSceneActivation = false;
        yield return async;
    }

    public void UpdateRoadUI()
    {
        LogicUIUpdateDel();
    }
    // Update is called once per frame
    void Update()
    {
    }

    public void ClearImmediateForDebug()
    {
        AudioManager.Instance.PlayGameClear();
        StartCoroutine(GameClear());
    }

    /// <summary>
    /// Stores and writes the current path under the lower-cased stage name. An exception is
    /// swallowed and leaves needToSave set, so the next call tries again.
    /// </summary>
    private void SaveRoadsIfNeed()
    {
        if (!needToSave)
            return;
        try
        {
            GlobalVariables.PlayerInfo.SetUserStageSolution(mapInfo.StageName.ToLower(), tileMap.GetCurrentUserSolution());
            GlobalVariables.PlayerInfo.SaveUserSolution(mapInfo.StageName.ToLower());
            needToSave = false;
        }
        catch
        {
        }
    }

    /// <summary>
    /// GameAnimRoutine picks its sequence from EnterAnim or GameStart. Tutorial marks the wait for
    /// the popup to close.
    /// </summary>
    private enum GameAnimState
    {
        Loading,
        EnterAnim,
        Tutorial,
        GameStart
    }
}
