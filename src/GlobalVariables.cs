/*
 * Static state shared across scenes and systems: game mode, selected chapter and stage, screen and
 * tile constants, truck timing, tutorial and outer-prefab tables, and the editor map and solution
 * roads. Other classes read and write these values directly, and they last for the whole session.
 * Some properties route to whichever runtime owner exists: GamePlayer if present, otherwise
 * MapEditorManager.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GlobalVariables
{
    public enum GameMode
    {
        SandBoxMap, RealGame
    }

    public static GameMode CurrentGameMode = GameMode.RealGame;
    public static RoadDirection StageCamDirection;
    public static bool StageFromLobby = false;
    public static bool TutorialInitiated = false;
    public static bool EditorInGameSolutionCleared = false;

    public static int FixedScreenWidth = 1960;
    public static int FixedScreenHeight = 1080;

    public static float CameraSize = 220f;
    public static readonly float TileSize = 32;
    public static readonly float longpressTime = 0.25f;
    public static readonly float longpressDelta = 30f;
    public static readonly float TruckMoveTimeSlowBase = 0.08f;
    public static readonly float TruckMoveTimeFastBase = 0.03f;
    public static readonly float UpdateUITime = 0.5f;
    /// <summary>
    /// Both start at -1, which no zero-based index uses.
    /// </summary>
    public static int StageIndex = -1;
    public static int MainChapterIndex = -1;
    public static string SelectedChapterName = "";
    public static readonly int[] chapterUnlockStars = { 0, 12, 12, 12, 12, 12, 12, 12 };
    public static bool[][] TutorialExists;
    public static Sprite[][] TutorialImages;
    public static bool[][][] OuterPrefabExists;
    public static MapOuterObject[][][] OuterPrefabs;

    private static PlayerData playerInfo = null;
    public static bool PlayerInfoLoaded = false;
    public static PlayerData PlayerInfo
    {
        get
        {
            // The getter returns playerInfo after calling PlayerData.LoadPlayerInfo, so it comes
            // back non-null only if that load assigns PlayerInfo.
            if (playerInfo == null)
            {
                PlayerData.LoadPlayerInfo();
            }
            return playerInfo;
        }
        set { playerInfo = value; }
    }
    public static StageUnlockData StageUnlockData
    {
        get
        {
            return ChapterDataHolder.Instance.StageUnlockData;
        }
    }

    public enum TruckSpeedMode
    {
        Slow, Fast
    }

    public static MapInfoBase EditorMapInfo;

    public static int GameHeight;
    public static int GameWidth;

    public static List<SolutionRoad> SolutionRoad;

    public static int KeyToIndex(string str)
    {
        // Only these three keys map to 0–2; any other string, null included, gives 3.
        switch (str)
        {
            case "beginnersLuck":
                return 0;
            case "beginnersBoil":
                return 1;
            case "beginnersIce":
                return 2;
            default:
                return 3;
        }
    }

    public static TruckSpeedMode SpeedMode = TruckSpeedMode.Slow;
    public static float TruckMoveTime
    {
        get
        {
            // Without a GamePlayer, the slow base time is used and SpeedMode isn't consulted.
            if (GamePlayer.Instance == null)
            {
                return TruckMoveTimeSlowBase;
            }
            else
            {
                return GamePlayer.Instance.TruckMoveTime;
            }
        }
    }

    public static Transform IngameObjectsParent 
    { 
        get 
        {
            // GamePlayer wins when both exist; with neither, the MapEditorManager branch is taken.
            if (GamePlayer.Instance != null)
                return GamePlayer.Instance.ingameObjectsParent;
            else
                return MapEditorManager.Instance.IngameObjectsParent;
        }    
    }
}
