/*
 * A road tile that, when the truck passes over it, actuates the tile object at a target position
 * stored as x and y in level data. UpdateInfo clears both links so the switch starts unlinked. It
 * notifies listeners before TargetPos is set.
 */
using UnityEngine;

public class SwitchTileObject : RoadTile
{
    public Vector2Int TargetPos { get; private set; }

    public override TileObjectInfo GenerateInfo()
    {
        var info = new TileObjectInfo(pos, ObjectType);
        info.SetParam("x", TargetPos.x);
        info.SetParam("y", TargetPos.y);

        return info;
    }

    protected override void UpdateInfo(TileObjectInfo info, Vector2Int pos)
    {
        // The position comes from info.Pos, not from the pos argument.
        this.pos = info.Pos;

        ObjectType = TileObjectType.SwitchTile;
        InteractType = InteractType.OverTruck;

        var x = info.GetParam("x");
        var y = info.GetParam("y");

        roadFrom = null;
        roadTo = null;
        InvokeChangeRoadDel();

        TargetPos = new Vector2Int(x, y);
    }

    protected override void InnerResetTileObject()
    {

    }

    public override bool Interactable(Truck truck)
    {
        return true;
    }

    public override bool Interact(Truck truck)
    {
        // The interaction result is whatever GameLogic.ActuateTileObject returns for the target
        // cell.
        return GameLogic.CurrentLogic.ActuateTileObject(TargetPos);
    }

    public override bool IsDrawable()
    {
        return true;
    }

    public override bool IsDrawableDirection(TileObject tileFrom, RoadDirection dir)
    {
        return true;
    }
}
