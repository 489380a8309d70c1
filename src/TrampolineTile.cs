/*
 * Models a trampoline that sends a truck from its own cell straight to the landing cell held in
 * nextPos. When a road attaches on one side, TryConnect flags that side and tells the
 * TrampolineLanding there where the jump starts. It then links the landing with the tile just past
 * it in the direction of travel, or asks GamePlayer to draw a road there when that cell is empty;
 * Disconnect undoes the same link. nextPos round-trips through the x and y params of GenerateInfo
 * and UpdateInfo.
 */
using UnityEngine;
using static RoadDirectionExtension;

[EditorClass("트램폴린", EditorImage.Trampoline, EditorAlign.Bottom, EditorAlign.Right), TileObjTypeClass(TileObjectType.Trampoline)]
public class TrampolineTile : TeleportableObject
{
    public Vector2Int NextPos { get { return nextPos; } }
    /// <summary>
    /// Per-side connection flags indexed by RoadDirection cast to int; IsConnectWith treats any
    /// position in a flagged direction as connected.
    /// </summary>
    private bool[] roadConnected = new bool[5];
    /// <summary>
    /// Stays (-1, -1) until UpdateInfo or SetNextPos supplies the landing cell.
    /// </summary>
    private Vector2Int nextPos = new Vector2Int(-1, -1);

    public override bool TryConnect(IMovableTile prev)
    {
        if (prev == null)
        {
            return false;
        }
        RoadDirection prevRoadDir = this.pos.GetDirectionPosTo(prev.GetPos());
        roadConnected[(int)prevRoadDir] = true;

        // landingTile is whatever sits on the landing cell; nothing beyond is touched when it is
        // empty.
        IMovableTile landingTile = GamePlayer.Instance.GetMovableTileOnPos(nextPos);
        // The landing keeps where this jump starts, so cutting the road after it can unlink the
        // road before the jump.
        (landingTile as TrampolineLanding)?.SetPortalFromDir(prevRoadDir, this.pos);
        // destPos is the cell past the landing on the side facing away from prev: with prev on the
        // Left, destPos is nextPos plus the Right offset, so the road continues in the direction
        // of travel.
        Vector2Int destPos = GetNextDestPosition(prevRoadDir.Opposite());
        IMovableTile next = GamePlayer.Instance.GetMovableTileOnPos(destPos);
        if (landingTile != null)
        {
            if (next == null)
            {
                GamePlayer.Instance.DrawRoadWithoutsave(destPos, landingTile.GetPos(), true);
            }
            else
            {
                // The IsConnectWith check keeps an existing link from being made a second time.
                if (!landingTile.IsConnectWith(next))
                {
                    landingTile.TryConnect(next);
                    next.TryConnect(landingTile);
                }
            }
        }
        return true;
    }

    public override void Disconnect(IMovableTile road)
    {
        if (road == null)
        {
            return;
        }
        RoadDirection prevRoadDir = this.pos.GetDirectionPosTo(road.GetPos());
        roadConnected[(int)prevRoadDir] = false;

        // Mirrors TryConnect: it finds the same landing and past-landing cell, and unlinks them
        // both ways only if they are currently linked.
        IMovableTile landingTile = GamePlayer.Instance.GetMovableTileOnPos(nextPos);
        Vector2Int destPos = GetNextDestPosition(prevRoadDir.Opposite());
        IMovableTile next = GamePlayer.Instance.GetMovableTileOnPos(destPos);
        if (landingTile != null)
        {
            if (next != null)
            {
                if (landingTile.IsConnectWith(next))
                {
                    landingTile.Disconnect(next);
                    next.Disconnect(landingTile);
                }
            }
        }
    }

    public override void DisconnectAll()
    {
        roadConnected[(int)RoadDirection.Down] = false;
        roadConnected[(int)RoadDirection.Left] = false;
        roadConnected[(int)RoadDirection.Up] = false;
        roadConnected[(int)RoadDirection.Right] = false;
        roadConnected[(int)RoadDirection.None] = false;
    }

    public override bool IsConnectWith(Vector2Int tPos)
    {
        RoadDirection prevRoadDir = this.pos.GetDirectionPosTo(tPos);
        return roadConnected[(int)prevRoadDir];
    }

    public override bool IsConnectable()
    {
        return true;
    }

    public override bool IsDrawable()
    {
        return true;
    }

    public override bool IsDrawableDirection(TileObject tileFrom, RoadDirection dir)
    {
        return true;
    }

    protected override void UpdateInfo(TileObjectInfo info, Vector2Int pos)
    {
        this.AllowInteractOtherOn = false;
        this.IsRemoveOnImmediateClear = false;
        this.InteractType = InteractType.None;
        this.ObjectType = TileObjectType.Trampoline;
        nextPos = new Vector2Int(info.GetParam("x"), info.GetParam("y"));
    }
    public void SetNextPos(Vector2Int pos)
    {
        nextPos = pos;
    }

    public override RoadDirection GetNextDirectionComeFrom(RoadDirection from)
    {
        return from.Opposite();
    }

    /// <summary>
    /// Whatever side the truck comes from, it moves to the landing cell.
    /// </summary>
    public override Vector2Int GetNextPosComeFrom(RoadDirection from)
    {
        return NextPos;
    }

    public override TileObjectInfo GenerateInfo()
    {
        TileObjectInfo info = new TileObjectInfo(this.pos, ObjectType);
        info.SetParam("x", NextPos.x);
        info.SetParam("y", NextPos.y);

        return info;
    }

    protected override void InnerResetTileObject()
    {
    }
    /// <summary>
    /// Same as GetNextDestPosition: the cell beside the landing on side from.
    /// </summary>
    public override Vector2Int GetPrevPosition(RoadDirection from)
    {
        return GetNextDestPosition(from);
    }

    public override Vector2Int GetNextObjPosition()
    {
        return NextPos;
    }
    public override Vector2Int GetNextDestPosition(RoadDirection from)
    {
        return nextPos + from.ToVector2Int();
    }

    /// <summary>
    /// Adds TrampolineBehaviour to the fetched model only when it lacks one, so repeated calls
    /// don't stack components.
    /// </summary>
    public override TileObjectBehaviour GetBehaviourResource()
    {
        GameObject obj = ResourceHolder.GetModelResourceObject(ModelResourceType.Trampoline);
        if (obj.GetComponent<TrampolineBehaviour>() == null)
            obj.AddComponent<TrampolineBehaviour>();
        return obj.GetComponent<TileObjectBehaviour>();
    }
}
