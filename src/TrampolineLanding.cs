/*
 * Models the landing cell of a trampoline jump as a road tile. A TrampolineTile records its own
 * position here through SetPortalFromDir when it connects, keyed by the side its incoming road
 * lies on. TryConnect and Disconnect then use those positions and the per-side roadConnected flags
 * to link or unlink, through GamePlayer, the roads on either side of the jump. Only a
 * TrampolineTile may lead onto it, and a truck passing over keeps its heading.
 */
using UnityEngine;
using static RoadDirectionExtension;

[EditorClass("트램폴린 착지", EditorImage.TrampolineTile, EditorAlign.Bottom)]
public class TrampolineLanding : TeleportableObject
{
    /// <summary>
    /// Trampoline positions indexed by RoadDirection cast to int, one slot each for Down, Left, Up,
    /// Right and None; slot d holds the trampoline whose incoming road lies on side d of that
    /// trampoline.
    /// </summary>
    private Vector2Int[] portalPosFromDirs = new Vector2Int[5];
    /// <summary>
    /// Per-side flags read by IsConnectWith, set by TryConnect and cleared by Disconnect and
    /// DisconnectAll.
    /// </summary>
    private bool[] roadConnected = new bool[5];
    public void SetPortalFromDir(RoadDirection dir, Vector2Int pos)
    {
        portalPosFromDirs[(int)dir] = pos;
    }

    public override bool TryConnect(IMovableTile prev)
    {
        if (prev == null)
        {
            return false;
        }
        // The side facing the previous tile (the road leaving the landing; none may enter it) is
        // marked connected, then that tile and the landing are joined both ways.
        RoadDirection roadDir = this.pos.GetDirectionPosTo(prev.GetPos());
        roadConnected[(int)roadDir] = true;

        // GetNextDestPosition(roadDir) is the adjacent cell on roadDir's side, which is prev's own
        // cell when prev is adjacent.
        IMovableTile next = GamePlayer.Instance.GetMovableTileOnPos(GetNextDestPosition(roadDir));
        IMovableTile curTile = GamePlayer.Instance.GetMovableTileOnPos(this.pos);
        if (next != null)
        {
            if (curTile == null)
            {
                GamePlayer.Instance.DrawRoadWithoutsave(this.pos, next.GetPos(), true);
            }
            else
            {
                // The IsConnectWith check skips a pair that is already linked, which also stops
                // the two TryConnect calls from repeating when curTile is this landing.
                if (!next.IsConnectWith(curTile))
                {
                    next.TryConnect(curTile);
                    curTile.TryConnect(next);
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
        RoadDirection roadDir = this.pos.GetDirectionPosTo(road.GetPos());

        roadConnected[(int)roadDir] = false;

        // Worked case: with a trampoline stored under Left, prev is that trampoline's cell plus
        // the Left offset, the cell its road came from, and curTile is the trampoline itself;
        // cutting the road on the Right side therefore unlinks the road before the jump.
        IMovableTile prev = GamePlayer.Instance.GetMovableTileOnPos(GetPrevPosition(roadDir.Opposite()));
        Vector2Int destPos = this.portalPosFromDirs[(int)roadDir.Opposite()];
        IMovableTile curTile = GamePlayer.Instance.GetMovableTileOnPos(destPos);

        if (prev != null)
        {
            if (curTile != null)
            {
                if (prev.IsConnectWith(curTile))
                {
                    prev.Disconnect(curTile);
                    curTile.Disconnect(prev);
                }
            }
        } 
    }

    public override bool IsConnectWith(Vector2Int tPos)
    {
        RoadDirection roadDir = this.pos.GetDirectionPosTo(tPos);
        return roadConnected[(int)roadDir];
    }

    public override void DisconnectAll()
    {
        this.portalPosFromDirs[(int)RoadDirection.Down] = Vector2Int.zero;
        this.portalPosFromDirs[(int)RoadDirection.Left] = Vector2Int.zero;
        this.portalPosFromDirs[(int)RoadDirection.Up] = Vector2Int.zero;
        this.portalPosFromDirs[(int)RoadDirection.Right] = Vector2Int.zero;
        this.portalPosFromDirs[(int)RoadDirection.None] = Vector2Int.zero;

        roadConnected[(int)RoadDirection.Down] = false;
        roadConnected[(int)RoadDirection.Left] = false;
        roadConnected[(int)RoadDirection.Up] = false;
        roadConnected[(int)RoadDirection.Right] = false;
        roadConnected[(int)RoadDirection.None] = false;
    }

    public override bool IsConnectable()
    {
        return true;
    }

    public override bool IsDrawable()
    {
        return true;
    }

    /// <summary>
    /// Refuses drawing only when the source tile is another landing; any other source is allowed in
    /// every direction.
    /// </summary>
    public override bool IsDrawableDirection(TileObject tileFrom, RoadDirection dir)
    {
        if (tileFrom is TrampolineLanding)
            return false;
        return true;
    }

    protected override void UpdateInfo(TileObjectInfo info, Vector2Int pos)
    {
        this.InteractType = InteractType.None;
        this.ObjectType = TileObjectType.TrampolineLanding;
        this.IsRemoveOnImmediateClear = false;
    }
    public override TileObjectInfo GenerateInfo()
    {
        return new TileObjectInfo(this.pos, TileObjectType.TrampolineLanding);
    }
    public override bool CanGoFrom(IMovableTile tile)
    {
        if (tile is TrampolineTile)
            return true;
        return false;
    }

    /// <summary>
    /// Arriving from one side leaves through the opposite side.
    /// </summary>
    public override RoadDirection GetNextDirectionComeFrom(RoadDirection from)
    {
        return from.Opposite();
    }

    public override Vector2Int GetNextPosComeFrom(RoadDirection from)
    {
        return this.pos + GetNextDirectionComeFrom(from).ToVector2Int();
    }

    protected override void InnerResetTileObject()
    {
    }

    public override Vector2Int GetNextDestPosition(RoadDirection from)
    {
        return this.pos + from.ToVector2Int();
    }

    /// <summary>
    /// Returns the cell beside the stored trampoline on side from, not a cell beside this landing.
    /// </summary>
    public override Vector2Int GetPrevPosition(RoadDirection from)
    {
        return this.portalPosFromDirs[(int)from] + from.ToVector2Int();
    }

    /// <summary>
    /// A landing has no onward target, so it points at itself.
    /// </summary>
    public override Vector2Int GetNextObjPosition()
    {
        return pos;
    }
}
