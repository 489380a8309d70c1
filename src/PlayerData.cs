/*
 * Keeps one player's stage clears, chapter unlock indexes, item counts, unlock keywords,
 * seen-chapter list and per-stage road solutions in memory. Each part is stored as JSON through
 * SecurityPlayerPrefs, under a key equal to the field name or, for solutions, "solutions/" plus
 * the lowercased stage name. LoadPlayerInfo builds the object once, caches it in GlobalVariables,
 * then adds any missing chapter lock entries from ChapterDataHolder. ClearStage is the main write
 * path: it marks a stage clear, grants drops, advances unlock indexes, reports events and
 * achievements and saves. Cloud data arrives one key at a time through MergeEncryptDataAndSave,
 * which decodes it and merges it with a rule chosen per field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using SoldeFen;
using Newtonsoft.Json;
using Newtonsoft.Json.Utilities;
using UnityEngine;

public class PlayerData
{
    /// <summary>
    /// Hint count granted only when no saved item dictionary exists yet.
    /// </summary>
    private const int HINT_INIT_COUNT = 3;

    /// <summary>
    /// Per chapter file name, a list indexed by stage where true means cleared; lists grow on
    /// demand inside IsStageClear.
    /// </summary>
    public Dictionary<string, List<bool>> stageClear;
    /// <summary>
    /// Per chapter file name: -1 means locked, 0 or more is the highest stage index the player may
    /// enter, and a value equal to Stages.Count marks a chapter whose last stage was cleared.
    /// </summary>
    public Dictionary<string, int> chapterStageLockIndexes;
    public List<string> containKeyList;
    public Dictionary<PlayerItem, int> playerItemDic;
    /// <summary>
    /// Loaded and saved apart from the other fields, with one storage key per stage.
    /// </summary>
    public Dictionary<string, UserSolutionData> stageUserSolution;
    public List<string> ShownChapterList;

    public void AddUnlockKey(string keyword)
    {
        if (!containKeyList.Contains(keyword))
        {
            containKeyList.Add(keyword);
        }
    }

    /// <summary>
    /// Storage keys of the fields written by SaveAllPlayerData, in the same order, also handed to
    /// the cloud save; stageUserSolution is not among them.
    /// </summary>
    public static string[] GetKeys()
    {
        return new[]
        {
            nameof(stageClear),
            nameof(chapterStageLockIndexes),
            nameof(playerItemDic),
            nameof(containKeyList),
            nameof(ShownChapterList)
        };
    }

    public void SaveAllPlayerData()
    {
        SaveData(stageClear, nameof(stageClear));
        SaveData(chapterStageLockIndexes, nameof(chapterStageLockIndexes));
        SaveData(playerItemDic, nameof(playerItemDic));
        SaveData(containKeyList, nameof(containKeyList));
        SaveData(ShownChapterList, nameof(ShownChapterList));

        // Flushes the SetString writes above, then passes the same key list to the cloud save.
        SecurityPlayerPrefs.Save();
        GPGSManager.Instance.SaveGame(GetKeys());
    }

    public void SaveItems()
    {
        // Rewrites only the item counts and skips the cloud save.
        SaveData(playerItemDic, nameof(playerItemDic));

        SecurityPlayerPrefs.Save();
    }

    public void SaveUserSolution(string stage)
    {
        string folderPath = Path.Combine(Application.persistentDataPath, "solutions");
        if (!new DirectoryInfo(folderPath).Exists)
        {
            Directory.CreateDirectory(folderPath);
        }

        // The storage key, not the folder, carries the "solutions/" prefix and must match the key
        // built in LoadUserSolution; a stage with no entry in stageUserSolution makes the indexer
        // throw KeyNotFoundException.
        var filename = "solutions/" + stage.ToLower();
        SaveData(stageUserSolution[stage], filename);

        SecurityPlayerPrefs.Save();
    }

    public void SaveAllUserSolution()
    {
        string folderPath = Path.Combine(Application.persistentDataPath, "solutions");
        if (!new DirectoryInfo(folderPath).Exists)
        {
            Directory.CreateDirectory(folderPath);
        }

        // Writes every in-memory solution; entries dropped with RemoveUserSolution keep their
        // stored keys.
        foreach (var solution in stageUserSolution)
        {
            var filename = "solutions/" + solution.Key.ToLower();
            SaveData(solution.Value, filename);
        }

        SecurityPlayerPrefs.Save();
    }

    private void LoadUserSolution()
    {
        var folderPath = Path.Combine(Application.persistentDataPath, "solutions");

        // Replaces any existing solutions; only stages listed in ChapterDataHolder's chapters are
        // looked up, so a stored solution for an unlisted stage is never loaded.
        stageUserSolution = new Dictionary<string, UserSolutionData>();
        foreach (ChapterData chapData in ChapterDataHolder.Instance.ChapterDataDic.Values)
        {
            foreach (var info in chapData.Stages)
            {
                string stageName = info.Name;
                var filename = "solutions/" + stageName.ToLower();
                // The null default marks stages with no stored or parsable solution so they are
                // skipped.
                UserSolutionData solution = LoadData<UserSolutionData>(filename, null);

                if (solution != null)
                {
                    stageUserSolution.Add(stageName, solution);
                }
            }
        }
    }

    public static PlayerData LoadPlayerInfo()
    {
        // Later calls return the cached instance without reading storage again.
        if (GlobalVariables.PlayerInfoLoaded)
        {
            return GlobalVariables.PlayerInfo;
        }

        // Each field falls back to an empty collection when its key is absent, except items, which
        // start with HINT_INIT_COUNT hints.
        var player = new PlayerData
        {
            stageClear = LoadData<Dictionary<string, List<bool>>>(nameof(stageClear)),
            chapterStageLockIndexes = LoadData<Dictionary<string, int>>(nameof(chapterStageLockIndexes)),
            playerItemDic = LoadData(nameof(playerItemDic), new Dictionary<PlayerItem, int>
            {
                {PlayerItem.Hint, HINT_INIT_COUNT}
            })
        };

        // Needs ChapterDataHolder loaded, since stage names come from its chapter data.
        player.LoadUserSolution();

        player.containKeyList = LoadData<List<string>>(nameof(containKeyList));
        player.ShownChapterList = LoadData<List<string>>(nameof(ShownChapterList));

        // Runs after chapterStageLockIndexes is loaded, so saved indexes are kept and only missing
        // chapters are added.
        player.InitChapterUnlockIfEmpty();

        // The cache is set last, so an exception above leaves PlayerInfoLoaded false and the next
        // call loads again.
        GlobalVariables.PlayerInfo = player;
        GlobalVariables.PlayerInfoLoaded = true;

        return player;
    }

    /// <summary>
    /// Serializes with a fresh Json.NET serializer and stores the text under filename; it reaches
    /// storage only when SecurityPlayerPrefs.Save runs.
    /// </summary>
    private static void SaveData(object data, string filename)
    {
        var json = new JsonSerializer();

        var sb = new StringBuilder();
        using (var sw = new StringWriter(sb))
        using (var writer = new JsonTextWriter(sw))
        {
            json.Serialize(writer, data);
        }

        SecurityPlayerPrefs.SetString(filename, sb.ToString());
    }

    /// <summary>
    /// The fallback is a new empty T, so callers get an empty collection instead of null for a
    /// missing key.
    /// </summary>
    private static T LoadData<T>(string filename) where T : new()
    {
        return LoadData<T>(filename, new T());
    }

    private static T LoadData<T>(string filename, T defaultVal)
    {
        // The null default separates a missing key from a stored empty string.
        var data = SecurityPlayerPrefs.GetString(filename, null);

        if (data == null)
        {
            return defaultVal;
        }

        return LoadDataFromRaw(data, defaultVal);
    }

    /// <summary>
    /// Parse failures are logged and return defaultValue, so corrupt data resets that one field
    /// instead of stopping the load.
    /// </summary>
    private static T LoadDataFromRaw<T>(string data, T defaultValue)
    {
        var json = new JsonSerializer();

        T ret = defaultValue;

        using (StringReader sr = new StringReader(data))
        {
            try
            {
                using (var reader = new JsonTextReader(sr))
                {
                    ret = json.Deserialize<T>(reader);
                }
            }
            catch (Exception e)
            {
                Debug.Log(e);

                return ret;
            }
        }

        return ret;
    }

    /// <summary>
    /// Gives every main chapter and its prime chapter a lock entry, opens the first main chapter,
    /// and restores unlocks implied by finished main chapters.
    /// </summary>
    private void InitChapterUnlockIfEmpty()
    {
        var mainChapterCount = ChapterDataHolder.Instance.MainChapterCount;
        for (int i = 0; i < mainChapterCount; i++)
        {
            var mainChapterData = ChapterDataHolder.Instance.GetMainChapterData(i);
            InitChapterSaveData(mainChapterData);

            var primeChapterData = ChapterDataHolder.Instance.GetPrimeChapterInMainChapter(mainChapterData);
            InitChapterSaveData(primeChapterData);
        }

        var firstChapter = ChapterDataHolder.Instance.GetMainChapterData(0).ChapterFileName;
        UnlockChapterIfLocked(firstChapter);

        for (int i = 0; i < mainChapterCount; i++)
        {
            var mainChapterData = ChapterDataHolder.Instance.GetMainChapterData(i);
            // Example: a main chapter with 8 stages holds 8 once its last stage (7) is cleared,
            // because ClearStage unlocks the stage after it; that opens the next main chapter, if
            // any, and its prime chapter.
            if (chapterStageLockIndexes[mainChapterData.ChapterFileName] == mainChapterData.Stages.Count)
            {
                if (i != mainChapterCount - 1)
                {
                    var nextMainChapter = ChapterDataHolder.Instance.GetMainChapterData(i + 1);

                    UnlockChapterIfLocked(nextMainChapter.ChapterFileName);
                }

                var primeChapterData = ChapterDataHolder.Instance.GetPrimeChapterInMainChapter(mainChapterData);

                UnlockChapterIfLocked(primeChapterData.ChapterFileName);
            }
        }
    }

    /// <summary>
    /// Opens a locked chapter at stage 0 and leaves an opened chapter's index unchanged.
    /// </summary>
    private void UnlockChapterIfLocked(string chapter)
    {
        if (chapterStageLockIndexes[chapter] == -1)
        {
            chapterStageLockIndexes[chapter] = 0;
        }
    }

    /// <summary>
    /// New chapters start locked at -1; existing indexes are kept.
    /// </summary>
    private void InitChapterSaveData(ChapterData chapterData)
    {
        var chName = chapterData.ChapterFileName;
        if (!chapterStageLockIndexes.ContainsKey(chName))
        {
            chapterStageLockIndexes.Add(chName, -1);
        }
    }

    public bool IsChapterUnlocked(string chName)
    {
        // Takes a chapter name and resolves it to the file name used as the key, whereas
        // IsStageUnlocked expects the key itself.
        var chapterFileName = ChapterDataHolder.Instance.GetChapterData(chName).ChapterFileName;
        return chapterStageLockIndexes[chapterFileName] != -1;
    }

    public bool IsStageUnlocked(string chName, int StageIndex)
    {
        // An open chapter at index 0 allows only stage 0; a locked chapter (-1) fails for every
        // non-negative index.
        return chapterStageLockIndexes[chName] >= StageIndex;
    }

    /// <summary>
    /// Also pads the chapter's list with false so stageIndex is a valid index afterwards;
    /// ClearStage relies on this before writing the flag.
    /// </summary>
    public bool IsStageClear(string chapter, int stageIndex)
    {
        if (!stageClear.ContainsKey(chapter))
        {
            stageClear.Add(chapter, new List<bool>(12));
        }

        // Starting at Count - 1 adds one more entry than needed: an empty list with stageIndex 2
        // runs i from -1 to 2 and ends with 4 entries, while a list already longer than stageIndex
        // gets none.
        for (int i = stageClear[chapter].Count - 1; i <= stageIndex; ++i)
        {
            stageClear[chapter].Add(false);
        }

        return stageClear[chapter][stageIndex];
    }

    /// <summary>
    /// isFirstClear is true only on the first clear; drops and unlocks apply once, while achievements
    /// and the save run on every clear.
    /// </summary>
    public void ClearStage(MapInfoBase mapinfo)
    {
        // The chapter comes from the current selection in GlobalVariables, while the stage index
        // is looked up by name from mapinfo.
        var currentChapter = ChapterDataHolder.Instance.GetChapterData(GlobalVariables.SelectedChapterName);
        var isMainChapter = ChapterDataHolder.Instance.MainChapterNameList.Contains(GlobalVariables.SelectedChapterName);
        // chapterIndex is the position in MainChapterNameList, or for a prime chapter its position
        // among PrimeChapterNameDic's values.
        var chapterIndex = isMainChapter ? ChapterDataHolder.Instance.MainChapterNameList.IndexOf(GlobalVariables.SelectedChapterName) :
            ChapterDataHolder.Instance.PrimeChapterNameDic.Values.IndexOf(c => c == GlobalVariables.SelectedChapterName);
        var chapterName = currentChapter.ChapterFileName;
        // Stage names are lowercased before comparing, so mapinfo.StageName matches only if it is
        // lowercase; no match gives -1.
        var stageIndex = currentChapter.Stages.FindIndex(s => s.Name.ToLower() == mapinfo.StageName);

        // Read before the flag is set below; the call also sizes the list so that assignment is in
        // range.
        var isFirstClear = !IsStageClear(chapterName, stageIndex);
        
        GamePlayEvents.StageCleared(isFirstClear, chapterName, stageIndex, !isMainChapter);

        if (isFirstClear)
        {
            stageClear[chapterName][stageIndex] = true;

            if (mapinfo.ItemDropList != null)
            {
                foreach (var drop in mapinfo.ItemDropList)
                {
                    AddItem(drop.item, drop.count);
                }
            }

            // Opens the stage after the selected one; Math.Max in UnlockStage keeps a higher saved
            // index.
            UnlockStage(GlobalVariables.SelectedChapterName, GlobalVariables.StageIndex + 1);

            if (isMainChapter)
            {
                // Finishing the last stage of a main chapter opens the next main chapter and its
                // prime chapter.
                if (GlobalVariables.StageIndex == currentChapter.Stages.Count - 1)
                {
                    UnlockNextMainChapter(currentChapter);
                    UnlockPrimeChapterInMain(currentChapter);
                }
            }
            else
            {
                // A prime chapter reports its count of cleared stages instead of unlocking
                // chapters.
                GamePlayEvents.PrimeCleared(chapterIndex,
                    ClearedStagesCount(currentChapter));
            }
        }

        // Totals are taken after the flag is set, so the very first clear gives totalClearedStage
        // 1.
        var totalClearedStage = ClearedStagesCount();
        var didClearLastStage = stageIndex == currentChapter.Stages.Count - 1;
        var clearedPrimeChapters = ClearedPrimeChaptersCount();
        HandleAchievement(chapterIndex, stageIndex, !isMainChapter, didClearLastStage, clearedPrimeChapters, totalClearedStage);

        SaveAllPlayerData();
    }

    /// <summary>
    /// Every report is derived from the passed values alone, so clearing a stage again sends the
    /// same reports again.
    /// </summary>
    private void HandleAchievement(int chapter, int stage, bool isPrime, bool isLastStage, int totalPrime, int totalStage)
    {
        if (totalStage == 1)
        {
            GamePlayEvents.ReportAchievement(GamePlayEvents.eAchievement.FirstStage);
        }

        if (isLastStage && !isPrime)
        {
            // chapter is the main chapter list position from ClearStage; positions above 4 report
            // no chapter achievement.
            if (chapter == 0)
            {
                GamePlayEvents.ReportAchievement(GamePlayEvents.eAchievement.FirstChapter);
            }
            else if (chapter == 1)
            {
                GamePlayEvents.ReportAchievement(GamePlayEvents.eAchievement.SecondChapter);
            }
            else if (chapter == 2)
            {
                GamePlayEvents.ReportAchievement(GamePlayEvents.eAchievement.ThirdChapter);
            }
            else if (chapter == 3)
            {
                GamePlayEvents.ReportAchievement(GamePlayEvents.eAchievement.FourthChapter);
            }
            else if (chapter == 4)
            {
                GamePlayEvents.ReportAchievement(GamePlayEvents.eAchievement.FifthChapter);
            }
        }

        if (isLastStage && isPrime)
        {
            if (chapter == 0)
            {
                GamePlayEvents.ReportAchievement(GamePlayEvents.eAchievement.FirstPrimeChapter);
            }

            // Progress as a percentage of each goal: two cleared prime chapters give about 66.7
            // toward three and 40 toward five; values are not capped at 100.
            var threePercent = ((float) totalPrime / 3) * 100;
            var fivePercent = ((float) totalPrime / 5) * 100;

            GamePlayEvents.ReportAchievement(GamePlayEvents.eAchievement.ThreePrimeChapters, threePercent);
            GamePlayEvents.ReportAchievement(GamePlayEvents.eAchievement.FivePrimeChapters, fivePercent);
        }

        // Fires only when the total is exactly 77.
        if (totalStage == 77)
        {
            GamePlayEvents.ReportAchievement(GamePlayEvents.eAchievement.Stages_77);
        }

        GamePlayEvents.TotalStageCleared(totalStage);
    }

    private int ClearedPrimeChaptersCount()
    {
        // A prime chapter counts as cleared when its last stage is clear, whatever the earlier
        // stages; IsStageClear may add padding entries while counting.
        return ChapterDataHolder.Instance.PrimeChapterNameDic.Values.Select(c => ChapterDataHolder.Instance.GetChapterData(c))
            .Count(c => IsStageClear(c.ChapterFileName, c.Stages.Count - 1));
    }

    private int ClearedStagesCount()
    {
        // Counts every true flag across all chapters, main and prime.
        return stageClear.Values.Sum(f => f.Count(b => b));
    }

    private int ClearedStagesCount(ChapterData chapter)
    {
        // Checks only indices inside the chapter's stage list, so padding entries beyond it are
        // ignored.
        return chapter.Stages.Where((_, i) => IsStageClear(chapter.ChapterFileName, i)).Count();
    }

    /// <summary>
    /// idx is a position in MainChapterNameList; an out-of-range value throws.
    /// </summary>
    public void UnlockMainChapterIndex(int idx)
    {
        UnlockChapter(ChapterDataHolder.Instance.MainChapterNameList[idx]);
    }

    public void UnlockNextMainChapter(ChapterData chapterData)
    {
        // Without a next main chapter, as after the last one, nothing changes.
        var nextChapter = ChapterDataHolder.Instance.GetNextMainChapter(chapterData.ChapterFileName);

        if (nextChapter != null)
        {
            UnlockChapter(nextChapter.ChapterFileName);
        }
    }

    public void UnlockPrimeChapterInMain(ChapterData chapterData)
    {
        if (chapterData.PrimeChapterFileName != null)
        {
            UnlockChapter(chapterData.PrimeChapterFileName);
        }
    }

    /// <summary>
    /// Opens at stage 0 only when locked; a name without an entry throws KeyNotFoundException.
    /// </summary>
    public void UnlockChapter(string chapterName)
    {
        if (chapterStageLockIndexes[chapterName] < 0)
        {
            chapterStageLockIndexes[chapterName] = 0;
        }
    }

    public void UnlockStage(string chName, int stageIndex)
    {
        var currentLockIndex = chapterStageLockIndexes[chName];
        // Progress never moves backwards: with index 5, UnlockStage with 3 leaves 5.
        chapterStageLockIndexes[chName] = Math.Max(currentLockIndex, stageIndex);
    }

    public void UnlockAllChapterAndStage()
    {
        var mainChapterCount = ChapterDataHolder.Instance.MainChapterCount;
        for (int i = 0; i < mainChapterCount; i++)
        {
            var mainChapterData = ChapterDataHolder.Instance.GetMainChapterData(i);
            var primeChapterData = ChapterDataHolder.Instance.GetPrimeChapterInMainChapter(mainChapterData);
            
            // Setting the index to Stages.Count opens every stage and satisfies the
            // finished-chapter check in InitChapterUnlockIfEmpty.
            UnlockStage(mainChapterData.ChapterFileName, mainChapterData.Stages.Count);
            UnlockStage(primeChapterData.ChapterFileName, primeChapterData.Stages.Count);
        }

        SaveAllPlayerData();
    }

    /// <summary>
    /// Keys other than the four cases, such as playerItemDic and containKeyList, are ignored.
    /// </summary>
    public void MergeEncryptDataAndSave(string key, string encryptData)
    {
        switch (key)
        {
            case nameof(stageClear):
                MergeDataFromEncrypt<Dictionary<string, List<bool>>>(MergeClears, stageClear, encryptData);
                break;
            case nameof(chapterStageLockIndexes):
                MergeDataFromEncrypt<Dictionary<string, int>>(MergeLocks, chapterStageLockIndexes, encryptData);
                break;
            case nameof(ShownChapterList):
                MergeDataFromEncrypt<List<string>>(MergeShownChapters, ShownChapterList, encryptData);
                break;
            case nameof(stageUserSolution):
                MergeDataFromEncrypt<Dictionary<string, UserSolutionData>>(MergeSolutions, stageUserSolution, encryptData);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Stores the encrypted text under the scratch key "tempData" so it is read back through
    /// SecurityPlayerPrefs.GetString like any saved value, parses it with an empty T as fallback,
    /// and hands the result to merger.
    /// </summary>
    private void MergeDataFromEncrypt<T>(Action<T> merger, T dataForType, string encrypt) where T : new() 
    {
        SecurityPlayerPrefs.SetRawValue("tempData", encrypt);
        var data = LoadDataFromRaw(SecurityPlayerPrefs.GetString("tempData", ""), new T());
        merger(data);
    }

    private void MergeClears(Dictionary<string, List<bool>> data)
    {
        // Only chapters already present locally and only the overlapping part of each list are
        // merged by OR: local [true,false] with cloud [false,true,true] gives [true,true].
        foreach (var key in stageClear.Keys)
        {
            if (data.TryGetValue(key, out var value))
            {
                var list = stageClear[key];

                for (int i = 0; i < Mathf.Min(list.Count, value.Count); i++)
                {
                    stageClear[key][i] = stageClear[key][i] || value[i]; 
                }
            }
        }
    }

    /// <summary>
    /// Chapters absent from the cloud data keep their local value, so a locked chapter stays
    /// locked; cloud-only chapters are dropped.
    /// </summary>
    private void MergeLocks(Dictionary<string, int> data)
    {
        // Example: local 2 and cloud 5 merge to 5; local -1 and cloud 0 open the chapter at 0.
        var merge = new Dictionary<string, int>();
        
        foreach (var key in chapterStageLockIndexes.Keys)
        {
            var localIndex = chapterStageLockIndexes[key];
            var cloudIndex = data.GetValueOrDefault(key, localIndex);

            merge[key] = Mathf.Max(localIndex, cloudIndex);
        }

        chapterStageLockIndexes = merge;
    }

    private void MergeSolutions(Dictionary<string, UserSolutionData> data)
    {
        // Local solutions win; cloud entries are added only for stages that have none in memory.
        foreach (var kvp in data)
        {
            if (!stageUserSolution.ContainsKey(kvp.Key))
            {
                stageUserSolution[kvp.Key] = kvp.Value;
            }
        }
    }

    private void MergeShownChapters(List<string> data)
    {
        // Union drops duplicates and keeps local entries first.
        ShownChapterList = ShownChapterList.Union(data).ToList();
    }

    private void MergeHints(int data)
    {
    }

    /// <summary>
    /// Returns false without change when the item is absent or at zero, so this method never takes
    /// a count below zero.
    /// </summary>
    public bool UseItem(PlayerItem item)
    {
        if (playerItemDic.ContainsKey(item) && playerItemDic[item] > 0)
        {
            playerItemDic[item] -= 1;
            return true;
        }

        return false;
    }

    /// <summary>
    /// A missing item starts at zero, so its first add sets it to count.
    /// </summary>
    public void AddItem(PlayerItem item, int count = 1)
    {
        if (!playerItemDic.ContainsKey(item))
        {
            playerItemDic.Add(item, 0);
        }

        playerItemDic[item] += count;
    }

    public int GetItem(PlayerItem item)
    {
        if (!playerItemDic.ContainsKey(item))
        {
            return 0;
        }

        return playerItemDic[item];
    }

    /// <summary>
    /// Creates the entry on first use and afterwards replaces its road list; nothing is stored
    /// until SaveUserSolution or SaveAllUserSolution runs.
    /// </summary>
    public void SetUserStageSolution(string stageName, List<RoadData> datas)
    {
        if (!stageUserSolution.ContainsKey(stageName))
        {
            var solutionData = new UserSolutionData();
            solutionData.RoadDatas = datas;
            stageUserSolution.Add(stageName, solutionData);
        }
        else
        {
            stageUserSolution[stageName].RoadDatas = datas;
        }
    }

    /// <summary>
    /// Removes only the in-memory entry; the stored key is untouched.
    /// </summary>
    public void RemoveUserSolution(string stageName)
    {
        if (stageUserSolution.ContainsKey(stageName))
        {
            stageUserSolution.Remove(stageName);
        }
    }

    public bool IsShownChapter(string chFileName)
    {
        return ShownChapterList.Contains(chFileName);
    }

    /// <summary>
    /// Skipping existing names keeps the list free of duplicates.
    /// </summary>
    public void ChapterShown(string chFileName)
    {
        if (ShownChapterList.Contains(chFileName))
        {
            return;
        }
        
        ShownChapterList.Add(chFileName);
    }

    public void RemoveShown(string chFileName)
    {
        ShownChapterList.Remove(chFileName);
    }
}

/// <summary>
/// Pairs a stage name with its tile object list, which the constructor starts empty.
/// </summary>
[Serializable]
public class StageSolutionData
{
    public string StageName;
    public List<TileObjectInfo> ObjectInfoList;

    public StageSolutionData(string name)
    {
        this.StageName = name;
        this.ObjectInfoList = new List<TileObjectInfo>();
    }
}

public struct StageUnlockKeyData
{
    public string stageName;
    public string unlockKeyword;

    public StageUnlockKeyData(string name, string keyword)
    {
        this.stageName = name;
        this.unlockKeyword = keyword;
    }
}

public class StageUnlockData
{
    public List<StageUnlockKeyData> UnlockDataList;

    public StageUnlockData()
    {
        UnlockDataList = new List<StageUnlockKeyData>();
    }

    /// <summary>
    /// Writes this object as XML to Assets/Resources/StageUnlockData/&lt;str&gt;.xml, a path
    /// relative to the working directory, replacing any existing file.
    /// </summary>
    public void Serialize(string str)
    {
        System.IO.TextWriter writer = new System.IO.StreamWriter("Assets/Resources/StageUnlockData/" + str + ".xml");
        var serializer = new XmlSerializer(typeof(StageUnlockData));
        serializer.Serialize(writer, this);
        writer.Close();
    }
}

/// <summary>
/// One road cell: grid coordinates plus the direction the road enters from and leaves to; the first
/// constructor defaults both to None.
/// </summary>
[Serializable]
public struct RoadData
{
    public int x;
    public int y;
    public RoadDirection dirFrom;
    public RoadDirection dirTo;

    public RoadData(int x, int y, RoadDirection from = RoadDirection.None, RoadDirection to = RoadDirection.None)
    {
        this.x = x;
        this.y = y;
        this.dirFrom = from;
        this.dirTo = to;
    }

    public RoadData(RoadTile tile)
    {
        this.x = tile.Pos.x;
        this.y = tile.Pos.y;
        this.dirFrom = tile.DirFrom;
        this.dirTo = tile.DirTo;
    }
}

/// <summary>
/// The constructor starts an empty road list, so a new instance never has a null RoadDatas.
/// </summary>
[Serializable]
public class UserSolutionData
{
    public List<RoadData> RoadDatas;

    public UserSolutionData()
    {
        RoadDatas = new List<RoadData>();
    }
}
