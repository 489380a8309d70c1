/*
 * Packs a tile's settings into one decimal int, one digit per field, reads them back, and converts
 * them into named InnerInfoData entries; a struct of per-position direction lists sits alongside.
 * From the lowest digit up the fields are etc, water type, initial amount, max amount and object
 * type.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public static class GameHelper
{
    public static readonly int ObjectTypeIndex = 4;
    public static readonly int MaxAmountIndex = 3;
    public static readonly int InitAmountIndex = 2;
    public static readonly int WaterTypeIndex = 1;
    public static readonly int EtcIndex = 0;

    public static TileObjectType GetObjectType(int info)
    {
        return (TileObjectType) GetIndexValue(info, ObjectTypeIndex);
    }

    public static int GetMaxAmountValue(int info)
    {
        return GetIndexValue(info, MaxAmountIndex);
    }

    public static int GetInitAmountValue(int info)
    {
        return GetIndexValue(info, InitAmountIndex);
    }
    
    public static int GetWaterTypeValue(int info)
    {
        return GetIndexValue(info, WaterTypeIndex);
    }

    public static int GetEtcValue(int info)
    {
        return GetIndexValue(info, EtcIndex);
    }

    /// <summary>
    /// Drops index low digits, then returns the next one: GetIndexValue(31520, 3) gives 31 % 10 =
    /// 1.
    /// </summary>
    public static int GetIndexValue(int info, int index)
    {
        for (var i = 0; i < index; i++)
        {
            info /= 10;
        }

        return info % 10;
    }

    public static int GenerateInfo(TileObjectType objectType, int max, int current, int waterType, int etc)
    {
        // Inverse of the getters; each argument must be 0 to 9 or it spills into the next digit:
        // type 3, max 1, current 5, water 2, etc 0 gives 31520.
        return (int)objectType * 10000 + max * 1000 + current * 100 + waterType*10 + etc;
    }
    
    public static List<InnerInfoData> ConvertInfoVerAToB(int info)
    {
        // B버전에서는 objectType이 없고, ObjectInfoList에서 처리
        var max = GetMaxAmountValue(info);
        var amount = GetInitAmountValue(info);
        var waterType = GetWaterTypeValue(info);
        var etc = GetEtcValue(info);

        return new List<InnerInfoData>
        {
            new InnerInfoData("max", max),
            new InnerInfoData("amount", amount),
            new InnerInfoData("waterType", waterType),
            new InnerInfoData("etc", etc)
        };
    }
}

/// <summary>
/// FailList and SuccessList are null in a default struct; only this constructor creates them.
/// </summary>
public struct TileIndicatorData
{
    public Vector2Int Pos;
    public List<RoadDirection> FailList;
    public List<RoadDirection> SuccessList;

    public TileIndicatorData(Vector2Int pos)
    {
        Pos = pos;
        FailList = new List<RoadDirection>();
        SuccessList = new List<RoadDirection>();
    }
}
