/*
 * A plain data holder for a truck and two position-keyed tile dictionaries.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapState
{
    public Truck truck;

    public Dictionary<Vector2Int, TileObject> TileObjectDic;
    public Dictionary<Vector2Int, RoadTile> RoadDic;

    private Vector2Int EndPos;
}
