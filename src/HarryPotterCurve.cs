/*
 * A road tile whose two ends are fixed from level data and flip to their opposite directions each
 * time it is actuated. It tracks linked neighbours in a per-direction flag array instead of the
 * base class's roadFrom and roadTo links. UpdateInfo reads dirFrom and dirTo, copies them into the
 * fixed ends and notifies listeners. InnerResetTileObject restores the loaded ends, and
 * GenerateInfo saves those loaded values rather than the flipped ones.
 */
using UnityEngine;

public class HarryPotterCurve : RoadTile
{
    private RoadDirection initDirFrom;
    private RoadDirection initDirTo;

    /// <summary>
    /// Indexed by (int)RoadDirection, with one slot for each value DisconnectAll clears, None
    /// included.
    /// </summary>
    private bool[] roadConnected = new bool[5];

    public override GameAction Actuate()
    {
        // Both ends are flipped before the action is built, so GameAction_RotateHarryPotter
        // receives the new directions; for example Up and Left become Down and Right.
        FixedDirFrom = FixedDirFrom.Opposite();
        FixedDirTo = FixedDirTo.Opposite();
        return new GameAction_RotateHarryPotter(this, FixedDirFrom, FixedDirTo);
    }

    public override bool TryConnect(IMovableTile prev)
    {
        if (prev is null)
            return false;

        // Any non-null neighbour is accepted and flagged on its side; the fixed ends are never
        // checked here.
        var direction = pos.GetDirectionPosTo(prev.GetPos());
        roadConnected[(int) direction] = true;
        return true;
    }

    public override void Disconnect(IMovableTile road)
    {
        if (road is null)
            return;
        var direction = pos.GetDirectionPosTo(road.GetPos());
        roadConnected[(int) direction] = false;
    }

    public override void DisconnectAll()
    {
        roadConnected[(int) RoadDirection.Down] = false;
        roadConnected[(int) RoadDirection.Left] = false;
        roadConnected[(int) RoadDirection.Right] = false;
        roadConnected[(int) RoadDirection.Up] = false;
        roadConnected[(int) RoadDirection.None] = false;
    }

    public override bool IsConnectWith(Vector2Int tPos)
    {
        var direction = pos.GetDirectionPosTo(tPos);

        return roadConnected[(int) direction];
    }

    public override bool IsConnectable()
    {
        return true;
    }


    public override bool IsDrawable()
    {
        return true;
    }

    protected override void UpdateInfo(TileObjectInfo info, Vector2Int pos)
    {
        this.pos = pos;
        // The loaded directions are kept apart from the fixed ends so that reset and saving can
        // undo Actuate's flips.
        initDirFrom = (RoadDirection) info.GetParam("dirFrom");
        initDirTo = (RoadDirection) info.GetParam("dirTo");
        FixedDirFrom = initDirFrom;
        FixedDirTo = initDirTo;
        InvokeChangeRoadDel();
    }

    protected override void InnerResetTileObject()
    {
        FixedDirFrom = initDirFrom;
        FixedDirTo = initDirTo;
    }

    public override TileObjectInfo GenerateInfo()
    {
        var info = new TileObjectInfo(pos, TileObjectType.HarryPotterCurve);
        info.SetParam("dirFrom", (int) initDirFrom);
        info.SetParam("dirTo", (int) initDirTo);
        return info;
    }
}
