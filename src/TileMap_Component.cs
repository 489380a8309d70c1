/*
 * Small value types for stage maps: tiles with a water count, tile objects carrying a list of
 * named integer parameters, and solution road steps with a position and entry and exit directions.
 * TileObjectInfo's methods treat InnerInfos as a name-to-value list, keeping one entry per name
 * when it is written through SetParam.
 */
using System.Collections.Generic;
using UnityEngine;

#region === [ MapInfoVerA ]

public struct InnerInfoData
{
    public string paramName;
    public int value;
    public InnerInfoData(string name, int value)
    {
        paramName = name;
        this.value = value;
    }
}
public struct TileInfo
{
    public Vector2Int Pos; // 위치.
    public int WaterNumber; // 물의 개수.
    public TileInfo(Vector2Int pos, int waterNum)
    {
        Pos = pos;
        WaterNumber = waterNum;
    }
}

/// <summary>
/// A struct whose InnerInfos is a shared list reference: copies of one value see the same parameter
/// changes, while Pos and ObjectType are copied.
/// </summary>
public struct TileObjectInfo
{
    public Vector2Int Pos;
    public TileObjectType ObjectType;
    public List<InnerInfoData> InnerInfos;

    public TileObjectInfo(Vector2Int pos, TileObjectType type)
    {
        Pos = pos;
        ObjectType = type;
        InnerInfos = new List<InnerInfoData>();
    }

    /// <summary>
    /// Renames a parameter by removing the first entry named from and appending the new name with
    /// its value, so it moves to the end; nothing happens when from is absent, and if to already
    /// exists there are two entries named to.
    /// </summary>
    public void ReplaceParam(string from, string to)
    {
        if(InnerInfos.Exists(delegate (InnerInfoData a)
        {
            return a.paramName == from;
        }))
        {
            var value = 0;
            foreach (var elem in InnerInfos)
            {
                if (elem.paramName == from)
                {
                    value = elem.value;
                    InnerInfos.Remove(elem);
                    break;
                }
            }
            InnerInfos.Add(new InnerInfoData(to, value));
        }
    }

    /// <summary>
    /// Replaces the first entry with this name, or adds one, always appending it at the end of the
    /// list.
    /// </summary>
    public void SetParam(string name, int value)
    {
        var exists = InnerInfos.Exists(delegate (InnerInfoData a) { return a.paramName == name; });
        if (exists)
        {
            foreach (var elem in InnerInfos)
            {
                if (elem.paramName == name)
                {
                    InnerInfos.Remove(elem);
                    break;
                }
            }

            InnerInfos.Add(new InnerInfoData(name, value));
            return;
        }


        InnerInfos.Add(new InnerInfoData(name, value));
    }
    /// <summary>
    /// Returns 0 both for a missing name and for a stored 0; ExistParam tells the two apart.
    /// </summary>
    public int GetParam(string name)
    {
        if(InnerInfos.Exists(delegate (InnerInfoData a) { return a.paramName == name; }))
        {
            return InnerInfos.Find(delegate (InnerInfoData a) { return a.paramName == name; }).value;
        }
        return 0;
    }

    public bool ExistParam(string name)
    {
        return InnerInfos.Exists(delegate (InnerInfoData a) { return a.paramName == name; });
    }
}

#endregion

#region === [ Struct Component ] ===
public struct SolutionRoad
{
    public Vector2Int pos;
    [System.Xml.Serialization.XmlAttribute]
    public RoadDirection dirFrom;
    [System.Xml.Serialization.XmlAttribute]
    public RoadDirection dirTo;

    public SolutionRoad(Vector2Int pos, RoadDirection dirFrom, RoadDirection dirTo)
    {
        this.pos = pos;
        this.dirFrom = dirFrom;
        this.dirTo = dirTo;
    }
}
#endregion
