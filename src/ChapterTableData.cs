/*
 * Defines the XML shape of the chapter table: an ordered list of chapters, each with a name, a
 * coin requirement and keyword-value unlock pairs, which can be written to a file under
 * Assets/Resources/ChapterTableData.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

public struct UnlockKeyPair
{
    [XmlAttribute] public string keyword;
    [XmlAttribute] public int value;

    public UnlockKeyPair(string keyword, int value)
    {
        this.keyword = keyword;
        this.value = value;
    }
}

/// <summary>
/// Being a struct, an element read from ChapterList is a copy, but its unlockList reference is
/// shared, so AddUnlockKey called on the copy still changes the stored entry.
/// </summary>
public struct ChapterUnlockData
{
    [XmlAttribute] public string chapterName;
    public List<UnlockKeyPair> unlockList;
    [XmlAttribute] public int RequireCoin;

    public ChapterUnlockData(string name, int coin)
    {
        chapterName = name;
        unlockList = new List<UnlockKeyPair>();
        RequireCoin = coin;
    }

    public void AddUnlockKey(string name, int value)
    {
        UnlockKeyPair pair = new UnlockKeyPair();
        pair.keyword = name;
        pair.value = value;
        unlockList.Add(pair);
    }
}

[Serializable]
public class ChapterTableData
{
    public List<ChapterUnlockData> ChapterList;
    
    public ChapterTableData()
    {
        ChapterList = new List<ChapterUnlockData>();
    }
    public void Serialize(string fileName)
    {
        var writer = new System.IO.StreamWriter("Assets/Resources/ChapterTableData/" + fileName + ".xml");
        var serializer = new XmlSerializer(typeof(ChapterTableData));
        serializer.Serialize(writer, this);
        writer.Close();
    }
}
