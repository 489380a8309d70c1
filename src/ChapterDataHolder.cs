/*
 * Loads chapter and stage-unlock tables from XML text assets under Resources and keeps them in one
 * shared holder. The chapter table lists main chapters in order. Each listed chapter file is
 * deserialized into a ChapterData and stored by file name; if it names a prime chapter, that file
 * is loaded too and linked to it. The holder is built either in one frame through Instance or over
 * several frames through LoadInstanceAsync, which publishes it only at the end. The lookup methods
 * then index MainChapterNameList and read chapterDataDic.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// One stage entry of a chapter: the name is the element text and the coin value is an XML
/// attribute.
/// </summary>
[Serializable]
public class StageInData
{
    [XmlText]
    public string Name;
    [XmlAttribute]
    public int coin;

    /// <summary>
    /// Parameterless constructor that XmlSerializer needs to create instances while reading.
    /// </summary>
    public StageInData()
    {
    }

    public StageInData(string name, int value)
    {
        Name = name;
        coin = value;
    }
}
[Serializable]
public abstract class ChapterDataBase
{

}
[Serializable]
public class ChapterData
{
    public string ChapterFileName;
    public string ChapterNickname;
    /// <summary>
    /// Null when the chapter has no prime chapter; otherwise the Resources name of a chapter file
    /// loaded along with this one.
    /// </summary>
    public string PrimeChapterFileName;
    public string ImageName;
    public string ThemeName;

    /// <summary>
    /// Stage entries in file order; GetStageInChapter searches this list linearly by name.
    /// </summary>
    public List<StageInData> Stages;

    public ChapterData()
    {
        // Starts empty so stages can be added before any deserialization without a null list.
        Stages = new List<StageInData>();
    }
    /// <summary>
    /// Writes this chapter as XML to a path relative to the working directory, overwriting any file
    /// of that name; it uses StreamWriter, not Resources, so that folder must exist on disk.
    /// </summary>
    public void Serialize(string fileName)
    {
        var writer = new System.IO.StreamWriter("Assets/Resources/ChapterData/" + fileName + ".xml");
        var serializer = new XmlSerializer(typeof(ChapterData));
        serializer.Serialize(writer, this);
        writer.Close();
    }
}

public class ChapterDataHolder
{
    #region Assets Variables

    private const string ChapterPath = "Assets/Resources/ChapterData/";

    #endregion

    #region Singleton

    /// <summary>
    /// Set only by the Instance getter or at the end of LoadInstanceAsync; while it is null,
    /// reading Instance builds and loads a new holder.
    /// </summary>
    private static ChapterDataHolder instance;

    #endregion
    
    /// <summary>
    /// Read from ChapterTableData/ChapterTable_Final; the order of its ChapterList defines the main
    /// chapter indices.
    /// </summary>
    public ChapterTableData ChapterTable;
    public StageUnlockData StageUnlockData;
    private const string TableName = "ChapterTable_Final";
    
    public Dictionary<string, MapInfo> StageMapInfoDic = new Dictionary<string, MapInfo>();
    /// <summary>
    /// Every loaded chapter, main and prime, keyed by file name; PrimeChapterNameDic maps a main
    /// chapter's file name to its prime chapter's key here.
    /// </summary>
    private Dictionary<string, ChapterData> chapterDataDic = new Dictionary<string, ChapterData>();
    /// <summary>
    /// Main chapter file names in table order; the position in this list is the index that the int
    /// overloads take.
    /// </summary>
    public List<string> MainChapterNameList = new List<string>();
    public Dictionary<string, string> PrimeChapterNameDic = new Dictionary<string, string>();

    /// <summary>
    /// Does not publish itself: Instance and LoadInstanceAsync set instance once the lists are
    /// filled.
    /// </summary>
    private ChapterDataHolder(bool autoLoad)
    {
        if(autoLoad)
        {
            LoadAllChapterInTable();
            LoadStageUnlockData();
        }
    }
    ~ChapterDataHolder()
    {
        instance = null;
    }

    void MakeNewChapterData()
    {
        ChapterData data = new ChapterData();
        data.ChapterFileName = "asdfsadf";
        data.Stages.Add(new StageInData("asdf", 1));

        data.Serialize("asdfsdafads");
    }

    void MakeChapterTable()
    {
        ChapterTableData table = new ChapterTableData();
        table.ChapterList.Add(new ChapterUnlockData("asdf",2));
        
        table.Serialize("asfasdfasdfd");
    }


    #region Singleton properties
    
    /// <summary>
    /// Creates the holder on first access and loads everything in that same frame; later reads
    /// return the cached holder.
    /// </summary>
    public static ChapterDataHolder Instance
    {
        get
        {
            if(instance == null)
            {
                instance = new ChapterDataHolder(true);
            }

            return instance;
        }
    }

    /// <summary>
    /// Loads one chapter per frame through the caller's StartCoroutine, then the unlock table, and
    /// only then sets instance. If Instance is read before this finishes, a separate holder is
    /// built synchronously, and this one replaces it when done.
    /// </summary>
    public static IEnumerator LoadInstanceAsync(Func<IEnumerator, Coroutine> startCoroutine)
    {
        // Returns at once if a holder already exists, so repeated calls do not reload.
        if(instance != null)
        {
            yield break;
        }
        var inst = new ChapterDataHolder(false);
        yield return startCoroutine(inst.LoadAllChapterInTableOneByOne());
        
        inst.LoadStageUnlockData();
        instance = inst;
    }

    #endregion

    /// <summary>
    /// Returns the first stage whose name matches exactly, or null when none does; chapterIndex
    /// must be a valid main chapter index, since a null from GetMainChapterData is not checked
    /// here.
    /// </summary>
    public StageInData GetStageInChapter(int chapterIndex, string name)
    {
        var data = GetMainChapterData(chapterIndex);
        for (int i = 0; i < data.Stages.Count; i++)
        {
            if (data.Stages[i].Name == name)
            {
                return data.Stages[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Writes a table of eight main chapters, each with RequireCoin 1, to ChapterTable_Begin; the
    /// loader reads ChapterTable_Final instead.
    /// </summary>
    void SerializeAllChapterTable()
    {
        ChapterTableData data = new ChapterTableData();
        data.ChapterList.Add(new ChapterUnlockData("Chapter_Begin", 1));
        data.ChapterList.Add(new ChapterUnlockData("Chapter_Ice", 1));
        data.ChapterList.Add(new ChapterUnlockData("Chapter_Trampoline", 1));
        data.ChapterList.Add(new ChapterUnlockData("Chapter_Boil", 1));
        data.ChapterList.Add(new ChapterUnlockData("Chapter_VictoryRoad", 1));
        data.ChapterList.Add(new ChapterUnlockData("Chapter_Viridian", 1));
        data.ChapterList.Add(new ChapterUnlockData("Chapter_Under", 1));
        data.ChapterList.Add(new ChapterUnlockData("Chapter_Oasis", 1));

        data.Serialize("ChapterTable_Begin");
    }
    
    /// <summary>
    /// For example, with three names listed, indices 0 to 2 resolve, while 3 or -1 return null.
    /// </summary>
    public ChapterData GetMainChapterData(int idx)
    {
        if(idx < 0 || MainChapterNameList.Count <= idx)
        {
            return null;
        }
        
        return GetChapterData(MainChapterNameList[idx]);
    }

    public ChapterData GetPrimeChapterInMainChapter(int idx)
    {
        var data = GetMainChapterData(idx);
        if(data == null)
        {
            return null;
        }
        return GetPrimeChapterInMainChapter(data);
    }

    /// <summary>
    /// Looks up the prime chapter linked to the given chapter's file name; returns null when no
    /// link was recorded, and chapterData must not be null.
    /// </summary>
    public ChapterData GetPrimeChapterInMainChapter(ChapterData chapterData)
    {
        var fileName = chapterData.ChapterFileName;
        if(PrimeChapterNameDic.TryGetValue(fileName, out var primeName))
        {
            // The stored value is the prime's own ChapterFileName, while chapterDataDic keys the
            // prime by the main chapter's PrimeChapterFileName, so the two must match for this
            // lookup to succeed.
            return chapterDataDic[primeName];
        }
        return null;
    }

    /// <summary>
    /// An unknown name gives index -1, which GetMainChapterData turns into null.
    /// </summary>
    public ChapterData GetPrimeChapterInMainChapter(string str)
    {
        int idx = MainChapterNameList.FindIndex((a) => a == str);
        return GetPrimeChapterInMainChapter(idx);
    }

    /// <summary>
    /// Returns null for an unknown name instead of throwing.
    /// </summary>
    public ChapterData GetChapterData(string str)
    {
        ChapterData data = null;
        chapterDataDic.TryGetValue(str, out data);
        return data;
    }

    /// <summary>
    /// Returns the main chapter after idx in table order, or null for a negative index or the last
    /// chapter; for example, with 8 chapters, idx 7 gives null.
    /// </summary>
    public ChapterData GetNextMainChapter(int idx)
    {
        if(idx < 0 || idx + 1 >= MainChapterNameList.Count)
        {
            return null;
        }
        var nextStr = MainChapterNameList[idx + 1];
        return chapterDataDic[nextStr];
    }

    public ChapterData GetNextMainChapter(string str)
    {
        int idx = MainChapterNameList.FindIndex((a) => a == str);
        return GetNextMainChapter(idx);
    }

    /// <summary>
    /// Returns -1 when the file name is not in the main list, for example for a chapter reached
    /// only as a prime chapter.
    /// </summary>
    public int GetMainChapterIndex(ChapterData chapterData)
    {
        return MainChapterNameList.FindIndex(a => a == chapterData.ChapterFileName);
    }

    /// <summary>
    /// Counts main and prime chapters together, since prime chapters are also stored in
    /// chapterDataDic.
    /// </summary>
    public int AllChapterCount { get { return chapterDataDic.Count; } }
    public int MainChapterCount { get { return MainChapterNameList.Count; } }
    public int PrimeChapterCount { get { return PrimeChapterNameDic.Count; } }
    public Dictionary<string, ChapterData> ChapterDataDic { get { return chapterDataDic; } }

    /// <summary>
    /// Loads every chapter listed in the table in one frame. Each listed file must exist, since
    /// readData is used without a null check, and each name must be unique, or Dictionary.Add
    /// throws.
    /// </summary>
    private void LoadAllChapterInTable()
    {
        ChapterTable = LoadChapterTable(TableName);
        for (int i = 0; i < ChapterTable.ChapterList.Count; ++i)
        {
            var chapName = ChapterTable.ChapterList[i].chapterName;

            var readData = LoadChapterData(chapName);
            MainChapterNameList.Add(chapName);
            chapterDataDic.Add(chapName, readData);
            AddPrimeChapterInMainChapter(readData);
            Debug.Log(readData.ChapterNickname);
        }
    }

    /// <summary>
    /// Same steps as LoadAllChapterInTable, but yields after each chapter so loading spreads over
    /// frames; the two methods must be changed together.
    /// </summary>
    private IEnumerator LoadAllChapterInTableOneByOne()
    {
        ChapterTable = LoadChapterTable(TableName);
        for (int i = 0; i < ChapterTable.ChapterList.Count; ++i)
        {
            var chapName = ChapterTable.ChapterList[i].chapterName;

            var readData = LoadChapterData(chapName);
            MainChapterNameList.Add(chapName);
            chapterDataDic.Add(chapName, readData);
            AddPrimeChapterInMainChapter(readData);
            Debug.Log(readData.ChapterNickname);
            yield return null;
        }
    }

    /// <summary>
    /// Loads the prime chapter named by data, if any, and records the link; Dictionary.Add throws
    /// if two chapters name the same prime file or if a prime shares a main chapter's name.
    /// </summary>
    private void AddPrimeChapterInMainChapter(ChapterData data)
    {
        if(data.PrimeChapterFileName != null)
        {
            ChapterData prime = LoadChapterData(data.PrimeChapterFileName);
            if(prime != null)
            {
                PrimeChapterNameDic.Add(data.ChapterFileName, prime.ChapterFileName);
                chapterDataDic.Add(data.PrimeChapterFileName, prime);
            }
        }

    }

    /// <summary>
    /// Loads a TextAsset by Resources path, without extension, and wraps its bytes in an XmlReader;
    /// returns false with a null reader when no asset exists at that path.
    /// </summary>
    bool TryGetXmlReader(string str, out XmlReader xmlReader)
    {
        var asset = Resources.Load<TextAsset>(str);
        xmlReader = null;
        if (asset == null)
        {
            return false;
        }
        System.IO.Stream stream = new System.IO.MemoryStream(asset.bytes);
        xmlReader = XmlReader.Create(stream);
        return true;
    }

    /// <summary>
    /// Deserializes the table from Resources/ChapterTableData/str, or returns null when that asset
    /// is missing.
    /// </summary>
    public ChapterTableData LoadChapterTable(string str)
    {
        var s = string.Format("ChapterTableData/{0}", str);
        if(!TryGetXmlReader(s, out var reader))
        {
            return null;
        }

        var serializer = new XmlSerializer(typeof(ChapterTableData));
        ChapterTableData data = (ChapterTableData)serializer.Deserialize(reader);
        reader.Close();
        return data;
    }

    /// <summary>
    /// Leaves StageUnlockData null when StageUnlockKeyTable is missing; the two keyword lookups
    /// below need it loaded.
    /// </summary>
    void LoadStageUnlockData()
    {
        var s = string.Format("StageUnlockData/{0}", "StageUnlockKeyTable");
        if (!TryGetXmlReader(s, out var reader))
        {
            this.StageUnlockData = null;
            return;
        }

        var serializer = new XmlSerializer(typeof(StageUnlockData));
        StageUnlockData data = (StageUnlockData)serializer.Deserialize(reader);
        reader.Close();

        this.StageUnlockData = data;
    }

    public ChapterData LoadChapterData(string str)
    {
        var s = string.Format("ChapterData/{0}", str);
        if(!TryGetXmlReader(s, out var reader))
        {
            return null;
        }

        var serializer = new XmlSerializer(typeof(ChapterData));
        ChapterData data = (ChapterData)serializer.Deserialize(reader);
        reader.Close();
        return data;
    }

    /// <summary>
    /// Returns the stage of the first entry with a matching keyword, or an empty string when none
    /// matches.
    /// </summary>
    public string GetStageHasKeyword(string keyword)
    {
        foreach(var elem in StageUnlockData.UnlockDataList)
        {
            if(elem.unlockKeyword == keyword)
            {
                return elem.stageName;
            }
        }
        return "";
    }
    
    /// <summary>
    /// Collects every keyword attached to stageName, in table order; returns an empty list when
    /// there are none.
    /// </summary>
    public List<string> GetKeywordListOnStage(string stageName)
    {
        return StageUnlockData.UnlockDataList.Where(a => a.stageName == stageName).Select(a => a.unlockKeyword).ToList();
    }
}
