/*
 * Models one end of an underpass: a road can attach only on the dirFrom side, and a truck entering
 * from there reappears at the partner cell nextPos. connectedTile holds the single attached road.
 * TryConnect stores it and then links the tile at nextPos with the cell past it, or has GamePlayer
 * draw a road there, while Disconnect unlinks the same pair. The movement methods read dirFrom and
 * connectedTile to pick where a truck goes next, and dirFrom and nextPos round-trip through
 * GenerateInfo and UpdateInfo.
 */
using UnityEngine;
using static RoadDirectionExtension;

[EditorClass("지하", EditorImage.Unerpass, EditorAlign.Bottom, EditorAlign.Right), TileObjTypeClass(TileObjectType.UnderpassTile)]
public class UnderpassTile : TeleportableObject
{
    private RoadDirection dirFrom;
    private Vector2Int nextPos = new Vector2Int(-1, -1);
    /// <summary>
    /// The one road attached on the dirFrom side, or null; IsConnectable and IsConnectWith both
    /// depend on it.
    /// </summary>
    private IMovableTile connectedTile;

    public RoadDirection DirFrom { get { return dirFrom; } }
    public Vector2Int NextPos { get { return nextPos; } }

    public UnderpassTileBehaviour.UsageType usageType;
    protected override void UpdateInfo(TileObjectInfo info, Vector2Int pos)
    {
        this.AllowInteractOtherOn = false;
        this.IsRemoveOnImmediateClear = false;
        this.InteractType = InteractType.UnderPass;
        this.dirFrom = (RoadDirection)info.GetParam("dirFrom");

        nextPos = new Vector2Int(info.GetParam("x"), info.GetParam("y"));
    }
    public void SetNextPos(Vector2Int pos)
    {
        nextPos = pos;
    }
    /// <summary>
    /// Entering from dirFrom continues straight through. Entering from the opposite side turns back
    /// toward dirFrom, but only while a road is attached. Any other side yields None.
    /// </summary>
    public override RoadDirection GetNextDirectionComeFrom(RoadDirection from)
    {
        if (from == dirFrom)
        {
            return from.Opposite();
        }
        else if (from.Opposite() == dirFrom && connectedTile != null)
        {
            return dirFrom;
        }
        else
        {
            return RoadDirection.None;
        }
    }

    /// <summary>
    /// Matches GetNextDirectionComeFrom: from dirFrom the truck jumps to nextPos; from the opposite
    /// side with a road attached it moves to the adjacent cell on dirFrom's side; otherwise it
    /// stays on this cell.
    /// </summary>
    public override Vector2Int GetNextPosComeFrom(RoadDirection from)
    {
        if (from == dirFrom)
        {
            return nextPos;
        }
        else if (from.Opposite() == dirFrom && connectedTile != null)
        {
            return GetPos() + dirFrom.ToVector2Int();
        }
        else
        {
            return GetPos();
        }
    }

    public override TileObjectInfo GenerateInfo()
    {
        TileObjectInfo info = new TileObjectInfo(this.pos, ObjectType);
        info.SetParam("dirFrom", (int)dirFrom);
        info.SetParam("x", NextPos.x);
        info.SetParam("y", NextPos.y);

        return info;
    }

    public override bool TryFixConnect(RoadDirection dir)
    {
        if (dirFrom == dir)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Passing the tile already held returns true without relinking. Otherwise only a tile on the
    /// dirFrom side is accepted: it replaces connectedTile and the partner side gets linked. A tile
    /// on any other side returns false.
    /// </summary>
    public override bool TryConnect(IMovableTile tile)
    {
        if (tile != connectedTile)
        {
            if (this.pos.GetDirectionPosTo(tile.GetPos()) == dirFrom)
            {
                connectedTile = tile;
                RoadDirection roadDir = this.pos.GetDirectionPosTo(tile.GetPos());

                IMovableTile partnerTile = GamePlayer.Instance.GetMovableTileOnPos(nextPos);
                // roadDir equals dirFrom here, so destPos is the cell beside the partner on the
                // side opposite dirFrom.
                Vector2Int destPos = GetNextDestPosition(roadDir.Opposite());
                IMovableTile next = GamePlayer.Instance.GetMovableTileOnPos(destPos);
                if (partnerTile != null)
                {
                    if (next == null)
                    {
                        GamePlayer.Instance.DrawRoadWithoutsave(destPos, partnerTile.GetPos(), true);
                    }
                    else
                    {
                        if (!partnerTile.IsConnectWith(next))
                        {
                            partnerTile.TryConnect(next);
                            next.TryConnect(partnerTile);
                        }
                    }
                }
                return true;
            }
        }
        else
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The partner-side unlinking below runs for whatever tile is passed, whether or not it was the
    /// attached one.
    /// </summary>
    public override void Disconnect(IMovableTile tile)
    {
        if (tile == connectedTile)
        {
            connectedTile = null;
        }
        RoadDirection roadDir = this.pos.GetDirectionPosTo(tile.GetPos());

        IMovableTile partnerTile = GamePlayer.Instance.GetMovableTileOnPos(nextPos);
        Vector2Int destPos = GetNextDestPosition(roadDir.Opposite());
        IMovableTile next = GamePlayer.Instance.GetMovableTileOnPos(destPos);

        if (partnerTile != null)
        {
            if (next != null)
            {
                if (partnerTile.IsConnectWith(next))
                {
                    partnerTile.Disconnect(next);
                    next.Disconnect(partnerTile);
                }
            }
        }
    }

    /// <summary>
    /// Only one road at a time: a connection is accepted only while nothing is attached.
    /// </summary>
    public override bool IsConnectable()
    {
        if (connectedTile == null)
            return true;
        else
            return false;
    }

    public override bool IsDrawable()
    {
        return true;
    }

    public override bool IsConnectWith(Vector2Int tPos)
    {
        if (connectedTile != null && connectedTile.GetPos() == tPos)
            return true;

        return false;
    }
    public override bool IsDrawableDirection(TileObject tileFrom, RoadDirection dir)
    {
        return dir == dirFrom;
    }
    protected override void InnerResetTileObject()
    {
        usageType = UnderpassTileBehaviour.UsageType.Unknown;
    }
    /// <summary>
    /// Clears only the attached road and leaves the partner-side link as it is.
    /// </summary>
    public override void DisconnectAll()
    {
        connectedTile = null;
    }
    public override Vector2Int GetPrevPosition(RoadDirection from)
    {
        return nextPos + from.ToVector2Int();
    }

    public override Vector2Int GetNextObjPosition()
    {
        return NextPos;
    }

    public override Vector2Int GetNextDestPosition(RoadDirection from)
    {
        return nextPos + from.ToVector2Int();
    }

    public override TileObjectBehaviour GetBehaviourResource()
    {
        GameObject obj = ResourceHolder.GetModelResourceObject(ModelResourceType.Tunnel);
        if (obj.GetComponent<UnderpassTileBehaviour>() == null)
            obj.AddComponent<UnderpassTileBehaviour>();
        return obj.GetComponent<TileObjectBehaviour>();
    }

    public override bool CanDrag()
    {
        return false;
    }
}
