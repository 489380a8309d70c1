/*
 * Describes a stage map in two formats that share one base. MapInfo, version 1, stores tile
 * objects as packed integers with a parallel position list and water tiles as bare positions, and
 * expands them into TileObjectInfo and TileInfo lists on first read. MapInfoVerB, version 2, holds
 * those lists directly, and ConvertToVerB copies a version 1 map into one. HintSpawnInfo tracks
 * where a hint sits in the chapter and stage sequence and moves it forward through
 * ChapterDataHolder.
 */
using System.Collections.Generic;
using UnityEngine;

#region ==== [ 기초적인 데이터 정보들 ] ====

[System.Serializable]
public abstract class MapInfoBase
{
    #region ==== [ 데이터 가져오기 ] ====
    public string StageName;

    public int MapWidth;
    public int MapHeight;

    public Vector2Int StartPos;
    public Vector2Int EndPos;


    public abstract int Version { get; }
    public int TruckSize;


    public int StarRoadCount;

    /// <summary>
    /// Backing lists for the abstract properties; each subclass decides when to fill them.
    /// </summary>
    protected List<TileObjectInfo> tileObjects;
    public abstract List<TileObjectInfo> TileObjects { get; }
    protected List<TileInfo> tiles;
    public abstract List<TileInfo> Tiles { get; }

    public WaterStateInfo WaterClearState;

    public List<SolutionRoad> SolutionList;


    public List<ItemDrop> ItemDropList;

    #endregion
}



[System.Serializable]
public class MapInfo : MapInfoBase
{
    public List<int> TileObjectInfo;
    public List<Vector2Int> TileObjectPos;
    public List<Vector2Int> WaterPos;

    public override int Version => 1;
    /// <summary>
    /// Builds the list once, from the two parallel lists, after they are read (null before: the XML
    /// reader asks for it first). TileObjectPos must be at least as long as TileObjectInfo. Each
    /// packed int gives the object type and its parameters.
    /// </summary>
    public override List<TileObjectInfo> TileObjects
    {
        get
        {
            if (tileObjects == null && TileObjectInfo != null)
            {
                tileObjects = new List<TileObjectInfo>();
                for (int i = 0; i < TileObjectInfo.Count; ++i)
                {
                    int val = TileObjectInfo[i];
                    var tInfo = new TileObjectInfo(TileObjectPos[i], GameHelper.GetObjectType(val));
                    tInfo.InnerInfos = GameHelper.ConvertInfoVerAToB(val);

                    tileObjects.Add(tInfo);
                }

            }
            return tileObjects;
        }
    }

    /// <summary>
    /// The old format has only water positions, so each tile gets a water count of 1 (null until
    /// they are read).
    /// </summary>
    public override List<TileInfo> Tiles
    {
        get
        {
            if(tiles == null && WaterPos != null)
            {
                tiles = new List<TileInfo>();
                for (int i = 0; i < WaterPos.Count; ++i)
                {
                    tiles.Add(new TileInfo(WaterPos[i], 1));
                }
            }
            return tiles;
        }
    }
    /// <summary>
    /// Copies objects, tiles, map size, truck size, the lower-cased stage name, and start and end
    /// positions; StarRoadCount, WaterClearState, SolutionList and ItemDropList are not copied. The
    /// version 1 lists and StageName must already be read, since a null there makes this throw.
    /// </summary>
    public MapInfoVerB ConvertToVerB()
    {
        MapInfoVerB newInfo = new MapInfoVerB();
        foreach (var elem in this.TileObjects)
        {
            newInfo.TileObjects.Add(elem);
        }
        foreach(var elem in this.Tiles)
        {
            newInfo.Tiles.Add(elem);
        }

        newInfo.MapHeight = this.MapHeight;
        newInfo.MapWidth = this.MapWidth;
        newInfo.TruckSize = this.TruckSize;
        newInfo.StageName = this.StageName.ToLower();
        newInfo.EndPos = this.EndPos;
        newInfo.StartPos = this.StartPos;
        return newInfo;
    }
}

[System.Serializable]
public class MapInfoVerB : MapInfoBase
{
    public override int Version => 2;

    /// <summary>
    /// Creates the list on first access, so it is never null and callers can add to it directly.
    /// </summary>
    public override List<TileObjectInfo> TileObjects
    {
        get
        {
            if (this.tileObjects == null)
            {
                this.tileObjects = new List<TileObjectInfo>();
            }
            return this.tileObjects;
        }
    }

    public override List<TileInfo> Tiles
    {
        get
        {
            if(this.tiles == null)
            {
                this.tiles = new List<TileInfo>();
            }
            return this.tiles;
        }
    }

    
}


/// <summary>
/// Tracks the stage a hint sits on; each move advances it by a growing offset of 3, 4, 5, 6 and
/// then 7 stages, crossing into the next main chapter when needed.
/// </summary>
[System.Serializable]
[System.Obsolete]
public class HintSpawnInfo
{
    public int Stage;
    public int Chapter;

    public bool HavePrev;
    public int PrevStage;
    public int PrevChapter;

    public bool HintSpawnAnimationPlayed;
    public bool SittingAtChapter;

    public bool HintExists = true; // 사라지기 직전일 경우 false.

    /// <summary>
    /// Starts at -1 so the first move uses offset 3; the index stops at the last entry, so every
    /// move after the fourth is 7 stages.
    /// </summary>
    private int currentOffsetIdx = -1;
    static int[] stageOffsets = new int[] { 3, 4, 5, 6, 7 };

    /// <summary>
    /// Example: stage 8 of a 10-stage chapter with offset 4 becomes 12, which wraps to stage 2 of
    /// the next chapter. The chapter's count is subtracted only once. With no next chapter,
    /// HintExists turns false, Chapter stays the same, and HintSpawnAnimationPlayed is left as it
    /// was.
    /// </summary>
    public void AddHintAndMoveNext()
    {
        GlobalVariables.PlayerInfo.AddItem(PlayerItem.Hint, 1);

        HavePrev = true;
        PrevStage = Stage;
        PrevChapter = Chapter;
        currentOffsetIdx = Mathf.Min(currentOffsetIdx + 1, stageOffsets.Length - 1);
        Stage += stageOffsets[currentOffsetIdx];

        // Chapter must be a valid main chapter index, since a null from GetMainChapterData is not
        // checked here.
        int stageCount = ChapterDataHolder.Instance.GetMainChapterData(Chapter).Stages.Count;

        if (Stage >= stageCount)
        {
            Stage -= stageCount;
            var chapterData = ChapterDataHolder.Instance.GetNextMainChapter(Chapter);
            if (chapterData == null)
            {
                HintExists = false;
                return;
            }
            Chapter = ChapterDataHolder.Instance.GetMainChapterIndex(chapterData);
        }
        HintSpawnAnimationPlayed = false;
    }
}
#endregion
