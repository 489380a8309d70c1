/*
 * The base for tiles that pass a road on to a destination cell given by the subclass, with a check
 * that the destination can take it.
 */
using UnityEngine;

public abstract class TeleportableObject : TileObject, IDrawTeleport
{
    public abstract Vector2Int GetNextDestPosition(RoadDirection from);
    public abstract Vector2Int GetPrevPosition(RoadDirection from);
    public abstract Vector2Int GetNextObjPosition();
    public bool IsNextConnectable(RoadDirection from)
    {
        var nextPos = GetNextDestPosition(from);
        var nextObj = GamePlayer.Instance.GetMovableTileOnPos(nextPos);
        var nextDrawTPConnectable = nextObj is IDrawTeleport ? (nextObj as IDrawTeleport).IsNextConnectable(from) : true;
        // True only when all of these hold: this tile accepts the side from.Opposite(), the
        // destination is in the tiles, and the destination is empty or connectable. A teleportable
        // destination must also pass its own check with the same from, which recurses along a
        // chain.
        return IsDrawableDirection(this, from.Opposite()) && nextPos.IsInTiles() && (nextObj == null || (nextObj.IsConnectable() && nextDrawTPConnectable));
    }
}
