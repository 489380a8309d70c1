/*
 * A drawable road segment with two ends, From and To. Each end is either a fixed direction (from
 * level data or TryFixConnect) or is derived from a linked neighbour in roadFrom or roadTo, and a
 * fixed direction takes precedence. Type is computed from the two end directions, and link changes
 * call InvokeChangeRoadDel so listeners can redraw. When an end is replaced, the old neighbour is
 * told to Disconnect first. Disconnect keeps any remaining link in roadFrom, and EndToEndCheck
 * then unlinks two adjacent tiles that are both of type End.
 */
using System;
using UnityEngine;

[Serializable]
public class RoadTile : TileObject
{
    /// <summary>
    /// Listeners receive the tile's new type and end directions after each change.
    /// </summary>
    public delegate void RoadDel(RoadType type, RoadDirection from, RoadDirection to);

    public RoadDirection DirFrom
    {
        get
        {
            // A fixed direction takes precedence over the linked neighbour. With neither, the end
            // reads None.
            if (FixedDirFrom != RoadDirection.None)
                return FixedDirFrom;
            
            if (roadFrom == null)
                return RoadDirection.None;
            
            return pos.GetDirectionPosTo(roadFrom.GetPos());
        }
    }
    public RoadDirection DirTo
    {
        get
        {
            if (FixedDirTo != RoadDirection.None)
                return FixedDirTo;
            if (roadTo == null)
                return RoadDirection.None;
            return pos.GetDirectionPosTo(roadTo.GetPos());
        }
    }

    public override bool CanDrag()
    {
        return Type != RoadType.None;
    }

    public bool IsFullyConnected => DirTo != RoadDirection.None && DirFrom != RoadDirection.None;

    public bool IsConnectableRoad => Type == RoadType.End || Type == RoadType.None;

    public RoadType Type
    {
        get
        {
            // The start and end flags take precedence over the shape computed from the two ends.
            if (IsStartPoint)
                return RoadType.StartPoint;
            if (IsEndPoint)
                return RoadType.EndPoint;

            return RoadDirectionExtension.GetRoadTypeWith(DirFrom, DirTo);
        }
    }

    public override RoadType GetRoadType()
    {
        return Type;
    }

    public bool IsRoadActive
    {
        get
        {
            if (Type == RoadType.None || Type == RoadType.Error)
                return false;
            return true;
        }
    }


    protected IMovableTile roadFrom;
    protected IMovableTile roadTo;

    public RoadDirection FixedDirFrom = RoadDirection.None;
    public RoadDirection FixedDirTo = RoadDirection.None;

    /// <summary>
    /// A no-op default, so the delegate can be called without a null check unless something assigns
    /// null to it.
    /// </summary>
    public RoadDel ChangeRoadDel = (type, from, to) => { };

    public bool IsStartPoint;
    public bool IsEndPoint;

    [HideInInspector]
    public bool canInvokeChangeRoad = true;

    public bool IsHintRoad;

    public void Init(Vector2Int pos, bool isStartPoint = false, bool isEndPoint = false)
    {
        this.pos = pos;
        ObjectType = TileObjectType.Road;
        IsStartPoint = isStartPoint;
        IsEndPoint = isEndPoint;
    }

    public void InvokeChangeRoadDel()
    {
        if (!canInvokeChangeRoad)
            return;

        ChangeRoadDel(Type, DirFrom, DirTo);
    }

    public override bool TryConnect(IMovableTile prev)
    {
        // prev must be non-null. If prev is already on an end, nothing changes. Otherwise it fills
        // an open From, then an open To, then replaces an unfixed To, then an unfixed From. For
        // example, with From linked Left, To linked Up and neither fixed, a neighbour on the Right
        // makes the Up neighbour disconnect and To becomes Right.
        var direction = pos.GetDirectionPosTo(prev.GetPos());
        if (DirTo == direction || DirFrom == direction)
        {
            return true;
        }

        if (DirFrom == RoadDirection.None)
        {
            roadFrom = prev;
            InvokeChangeRoadDel();
            return true;
        }
        if (DirTo == RoadDirection.None)
        {
            roadTo = prev;
            InvokeChangeRoadDel();
            return true;
        }

        if (FixedDirTo == RoadDirection.None)
        {
            roadTo.Disconnect(this);
            roadTo = prev;
            InvokeChangeRoadDel();
            return true;
        }

        if (FixedDirFrom == RoadDirection.None)
        {
            roadFrom.Disconnect(this);
            roadFrom = prev;
            InvokeChangeRoadDel();
            return true;
        }

        return false;
    }

    public override void Disconnect(IMovableTile road)
    {
        // Whichever link holds road is cleared, and a remaining To link shifts into roadFrom, so a
        // single link always sits in From.
        if (roadFrom == road)
        {
            roadFrom = null;
        }
        if (roadTo == road)
        {
            roadTo = null;
        }
        if (roadFrom == null)
        {
            roadFrom = roadTo;
            roadTo = null;
        }


        EndToEndCheck();
        InvokeChangeRoadDel();
    }

    public void DisconnectOverFix(IMovableTile road)
    {
        // Clears the end facing road even when that end is fixed, and drops the fix with it.
        var dir = pos.GetDirectionPosTo(road.GetPos());

        if (DirFrom == dir)
        {
            roadFrom = null;
            FixedDirFrom = RoadDirection.None;
        }

        if (DirTo == dir)
        {
            roadTo = null;
            FixedDirTo = RoadDirection.None;
        }

        if (roadFrom == null)
        {
            roadFrom = roadTo;
            roadTo = null;
        }

        EndToEndCheck();
        InvokeChangeRoadDel();
    }

    public override void DisconnectAll()
    {
        // Each neighbour unlinks this tile before this tile unlinks it. Fixed directions are left
        // in place.
        if (roadTo != null)
        {
            roadTo.Disconnect(this);
            Disconnect(roadTo);
        }
        if (roadFrom != null)
        {
            roadFrom.Disconnect(this);
            Disconnect(roadFrom);
        }
        InvokeChangeRoadDel();
    }

    /// <summary>
    /// Pins a direction to an end. When dir already matches To while From is unfixed, the ends are
    /// swapped so the pinned side becomes From; with From fixed, To is pinned.
    /// </summary>
    public override bool TryFixConnect(RoadDirection dir)
    {
        if (dir == DirFrom || dir == DirTo)
        {
            if (DirFrom == dir)
            {
                FixedDirFrom = dir;
            }
            else if (DirTo == dir && FixedDirFrom == RoadDirection.None)
            {
                // FixedDirFrom is None here, so To becomes unfixed. The links are swapped so the
                // matching neighbour is now roadFrom. For example, From Left and To Up with dir Up
                // becomes From Up, fixed, and To Left.
                FixedDirTo = FixedDirFrom;
                var tmp = roadFrom;
                roadFrom = roadTo;
                roadTo = tmp;
                FixedDirFrom = dir;
            }
            else
            {
                FixedDirTo = dir;
            }


            return true;
        }

        // Filled in this order: open From, open To, unfixed From, unfixed To (its neighbour is
        // unlinked); returns false only when both ends are already fixed.
        if (DirFrom == RoadDirection.None)
            FixedDirFrom = dir;
        else if (DirTo == RoadDirection.None)
            FixedDirTo = dir;
        else if (FixedDirFrom == RoadDirection.None)
        {
            // The old neighbour is told to unlink first, so it also forgets this tile before the
            // link is dropped.
            roadFrom.Disconnect(this);
            roadFrom = null;
            FixedDirFrom = dir;
        }
        else if (FixedDirTo == RoadDirection.None)
        {
            roadTo.Disconnect(this);
            roadTo = null;
            FixedDirTo = dir;
        }
        else return false;

        InvokeChangeRoadDel();

        return true;
    }

    private void EndToEndCheck()
    {
        // Only the first End-typed neighbour found is unlinked. The Disconnect call runs this
        // check again on the new state.
        if (Type == RoadType.End)
        {
            if (roadFrom != null && roadFrom.GetRoadType() == RoadType.End)
            {
                roadFrom.Disconnect(this);
                Disconnect(roadFrom);
            }
            else if (roadTo != null && roadTo.GetRoadType() == RoadType.End)
            {
                roadTo.Disconnect(this);
                Disconnect(roadTo);
            }
        }
    }

    public override bool IsConnectWith(Vector2Int tPos)
    {
        var direction = pos.GetDirectionPosTo(tPos);

        // Positions that are not adjacent, or that give None, never count as connected, even when
        // they lie in a linked direction.
        if(direction == RoadDirection.None || !pos.IsAdjoin(tPos))
            return false;

        return DirFrom == direction || DirTo == direction;
    }

    public override bool IsDrawable()
    {
        return IsRoadActive;
    }

    public override bool IsConnectable()
    {
        return IsConnectableRoad;
    }

    public override bool IsDrawableDirection(TileObject tileFrom, RoadDirection dir)
    {
        return true;
    }


    public override Vector2Int GetNextPosComeFrom(RoadDirection from)
    {
        // For example, with From Left and To Up, entering from Left gives pos plus the Up vector.
        // Any other side returns pos, meaning no onward cell.
        if (from == DirFrom)
            return pos + DirTo.ToVector2Int();
        if (from == DirTo)
            return pos + DirFrom.ToVector2Int();

        return pos;
    }

    public override RoadDirection GetNextDirectionComeFrom(RoadDirection from)
    {
        if (from == DirFrom)
            return DirTo;
        if (from == DirTo)
            return DirFrom;

        return RoadDirection.None;
    }


    protected override void UpdateInfo(TileObjectInfo info, Vector2Int pos)
    {
        this.pos = pos;

        // Only keys that are present become fixed ends; a missing key leaves the current value.
        if (info.ExistParam("from"))
        {
            FixedDirFrom = (RoadDirection)info.GetParam("from");
        }
        if (info.ExistParam("to"))
        {
            FixedDirTo = (RoadDirection)info.GetParam("to");
        }

        InvokeChangeRoadDel();
    }

    protected override void InnerResetTileObject()
    {

    }

    public override TileObjectInfo GenerateInfo()
    {
        var info = new TileObjectInfo(pos, TileObjectType.Road);
        // The effective directions are saved, whether linked or fixed, so reloading turns every
        // linked end into a fixed one.
        info.SetParam("to", (int)DirTo);
        info.SetParam("from", (int)DirFrom);

        return info;
    }

    /// <summary>
    /// Behaviour must be a RoadTileBehaviour for this call to work.
    /// </summary>
    public void HintOn()
    {
        (Behaviour as RoadTileBehaviour).HintOn();
    }

}
