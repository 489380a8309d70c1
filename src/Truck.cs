/*
 * Holds one truck's water, position and heading, and can restore them to the starting state.
 */
using UnityEngine;

public class Truck
{
    public TruckBehaviour Behaviour;
    public voidDel ResetDel = () => { };
    public delegate void voidDel();
    UnityEngine.Vector2Int StartPos;

    public int mapWidth;
    public int mapHeight;

    public Vector2Int Pos;
    public RoadDirection PrevDir;
    public Vector2Int PrevPos;
    public WaterStateHolder WaterHolder;
    public WaterUI TruckUI;
    public void Init(int max, Vector2Int startPos, int width, int height)
    {
        WaterHolder = new WaterStateHolder(max, 0, WaterType.Pure, false);
        Pos = startPos;
        mapWidth = width;
        mapHeight = height;

        StartPos = startPos;
        ResetState();
    }
    /// <summary>
    /// Init must run first, because this uses the WaterHolder and map size that Init sets. PrevDir
    /// follows the border the start cell lies just outside, so x == -1 gives Right; a start cell
    /// inside the map leaves PrevDir unchanged. ResetDel runs last, after the state is restored.
    /// </summary>
    public void ResetState()
    {
        WaterHolder.Reset();
        Pos = StartPos;
        if (StartPos.x == -1)
        {
            PrevDir = RoadDirection.Right;
        }
        else if (StartPos.x == mapWidth)
        {
            PrevDir = RoadDirection.Left;
        }
        else if (StartPos.y == -1)
        {
            PrevDir = RoadDirection.Up;
        }
        else if (StartPos.y == mapHeight)
        {
            PrevDir = RoadDirection.Down;
        }

        ResetDel();
    }
}
