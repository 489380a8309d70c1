/*
 * A road piece the truck can cross only on the two sides tied to moveDir by GetRight. Each truck
 * interaction slides it one cell along moveDir when GameLogic reports that cell empty. MoveTo
 * updates GameLogic's position map before changing its own Pos, and ResetPos returns it to the
 * position recorded at load. Connections are per-direction flags, accepted only on the same two
 * sides that IsDrawableDirection allows.
 */
using UnityEngine;

public class MoveRoadTile : TileObject, IMovableObject
{
    private Vector2Int originalPos;
    /// <summary>
    /// The enum's zero value until UpdateInfo reads moveDir.
    /// </summary>
    private RoadDirection moveDir = new RoadDirection();

    private bool[] roadConnected = new bool[5];

    public Vector2Int GetOriginalPosition()
    {
        return originalPos;
    }

    public bool IsMoveable(Vector2Int destPos)
    {
        return GameLogic.CurrentLogic.IsEmpty(destPos);
    }
    public void ResetPos()
    {
        Pos = originalPos;
    }

    public void MoveTo(Vector2Int destPos)
    {
        GameLogic.CurrentLogic.ChangeObjectPos(this, Pos, destPos);
        Pos = destPos;
    }


    protected override void UpdateInfo(TileObjectInfo info, Vector2Int pos)
    {
        AllowInteractOtherOn = false;
        InteractType = InteractType.PassTruck;

        moveDir = (RoadDirection)info.GetParam("moveDir");
        originalPos = pos;
    }
    public override RoadDirection GetNextDirectionComeFrom(RoadDirection from)
    {
        // A side passes only when from.GetRight() is moveDir or moveDir.GetRight() is from; the
        // truck then exits from the opposite side. Any other side gives None.
        if (from.GetRight() == moveDir || from == moveDir.GetRight())
        {
            return from.Opposite();
        }
        return RoadDirection.None;
    }

    public override Vector2Int GetNextPosComeFrom(RoadDirection from)
    {
        if (from.GetRight() == moveDir || from == moveDir.GetRight())
        {
            return GetPos() + from.Opposite().ToVector2Int();
        }

        // A blocked side returns the tile's own position, so there is no onward step.
        return GetPos();
    }

    public override TileObjectInfo GenerateInfo()
    {
        var info = new TileObjectInfo(pos, ObjectType);
        info.SetParam("moveDir", (int)moveDir);
        return info;
    }

    public override bool TryConnect(IMovableTile tile)
    {
        // tile must be non-null. Only the two passable sides are flagged; any other side returns
        // false with no change.
        var tileDir = pos.GetDirectionPosTo(tile.GetPos());

        if (tileDir.GetRight() == moveDir || moveDir.GetRight() == tileDir)
        {
            roadConnected[(int)tileDir] = true;
            return true;
        }
        return false;
    }

    public override void Disconnect(IMovableTile tile)
    {
        if (tile is null)
            return;
        var tileDir = pos.GetDirectionPosTo(tile.GetPos());
        roadConnected[(int)tileDir] = false;
    }

    public override bool IsConnectable()
    {
        return true;
    }

    public override bool IsDrawable()
    {
        return true;
    }

    public override bool IsConnectWith(Vector2Int tPos)
    {
        var tileDir = pos.GetDirectionPosTo(tPos);

        return roadConnected[(int)tileDir];
    }

    public override bool IsDrawableDirection(TileObject tileFrom, RoadDirection dir)
    {
        return dir.GetRight() == moveDir || dir == moveDir.GetRight();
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
        // Moves one cell along moveDir. When the cell is not empty, it stays put and returns
        // false.
        var nextPos = pos + moveDir.ToVector2Int();
        if (IsMoveable(nextPos))
        {
            MoveTo(nextPos);
            return true;
        }
        return false;
    }
}
