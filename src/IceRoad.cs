/*
 * A non-draggable tile that carries a road straight through itself, linking a neighbour on one
 * side to whatever tile sits on the opposite side. TryConnect either asks GamePlayer to draw a
 * road onto an empty far cell, or flags both sides and links the far tile in both directions;
 * Disconnect undoes that pair. Connection flags are kept per direction. Each change is pushed to
 * the IceRoadBehaviour indicator, so Behaviour must be an IceRoadBehaviour before any of these
 * calls.
 */
using UnityEngine;

public class IceRoad : TeleportableObject
{
    private bool[] roadConnected = new bool[5];

    public override bool CanDrag()
    {
        return false;
    }
    public override bool TryConnect(IMovableTile prev)
    {
        if (prev == null)
        {
            return false;
        }
        // dir points from this tile toward prev, and farPos is one step the other way: with prev
        // on the Left, dir.Opposite() is Right and farPos is pos plus the Right vector.
        var dir = pos.GetDirectionPosTo(prev.GetPos());
        var iceRoad = this as IceRoad;
        var farPos = iceRoad.GetNextDestPosition(dir.Opposite());
        var farTile = GamePlayer.Instance.GetMovableTileOnPos(farPos);

        if(iceRoad != null)
        {
            if(farTile == null)
            {
                // With no tile on the far cell, a road is drawn from there to this tile without
                // saving, and no flags change here.
                GamePlayer.Instance.DrawRoadWithoutsave(farPos, this.Pos, true);
            }
            else if(!iceRoad.IsConnectWith(farTile))
            {
                // Reached when the far tile exists but is not yet linked. Both sides are flagged
                // first, so the recursive iceRoad.TryConnect(farTile) treats the near side as its
                // far side, finds it already linked when a tile is there, and stops after
                // refreshing the indicator.
                roadConnected[(int)dir] = true;
                roadConnected[(int)dir.Opposite()] = true;
                iceRoad.TryConnect(farTile);
                farTile.TryConnect(iceRoad);
            }
        }
        (Behaviour as TileObjectsBehaviour.IceRoadBehaviour).UpdateIndicator(roadConnected);
        return true;
    }

    public override void Disconnect(IMovableTile road)
    {
        if (road == null)
        {
            return;
        }
        var dir = pos.GetDirectionPosTo(road.GetPos());
        var iceRoad = this as IceRoad;
        var farPos = iceRoad.GetNextDestPosition(dir.Opposite());
        var farTile = GamePlayer.Instance.GetMovableTileOnPos(farPos);

        // Acts only while the far tile is linked. Clearing both flags before the recursive
        // Disconnect makes that call find the near side unlinked, which ends the recursion.
        if (iceRoad != null && farTile != null && iceRoad.IsConnectWith(farTile))
        {
            roadConnected[(int)dir] = false;
            roadConnected[(int)dir.Opposite()] = false;
            iceRoad.Disconnect(farTile);
            farTile.Disconnect(iceRoad);
        }
        (Behaviour as TileObjectsBehaviour.IceRoadBehaviour).UpdateIndicator(roadConnected);
    }

    public override void DisconnectAll()
    {
        roadConnected[(int)RoadDirection.Down] = false;
        roadConnected[(int)RoadDirection.Left] = false;
        roadConnected[(int)RoadDirection.Right] = false;
        roadConnected[(int)RoadDirection.Up] = false;
        roadConnected[(int)RoadDirection.None] = false;
        (Behaviour as TileObjectsBehaviour.IceRoadBehaviour).UpdateIndicator(roadConnected);
    }

    public override bool IsConnectWith(Vector2Int tPos)
    {
        var direction = pos.GetDirectionPosTo(tPos);

        return roadConnected[(int)direction];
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
        // Level parameters are ignored; the type fields are set directly, and the position is the
        // one Init already stored.
        InteractType = InteractType.None;
        ObjectType = TileObjectType.IceRoad;
        IsRemoveOnImmediateClear = false;
    }


    public override bool IsDrawableDirection(TileObject tileFrom, RoadDirection dir)
    {
        return true;
    }

    public override RoadDirection GetNextDirectionComeFrom(RoadDirection from)
    {
        // A truck entering from one side leaves from the opposite side, so GetNextPosComeFrom is
        // the neighbour across the tile.
        return from.Opposite();
    }

    public override Vector2Int GetNextPosComeFrom(RoadDirection from)
    {
        return Pos + GetNextDirectionComeFrom(from).ToVector2Int();
    }

    protected override void InnerResetTileObject()
    {
        
    }

    public override TileObjectInfo GenerateInfo()
    {
        return new TileObjectInfo(pos, TileObjectType.IceRoad);
    }

    public override Vector2Int GetPrevPosition(RoadDirection from)
    {
        return Pos + from.ToVector2Int();
    }

    public override Vector2Int GetNextObjPosition()
    {
        return pos;
    }

    public override Vector2Int GetNextDestPosition(RoadDirection from)
    {
        // One step from this cell in the given direction; TryConnect and Disconnect use this with
        // dir.Opposite() to find the far side.
        return pos + from.ToVector2Int();
    }
    public override TileObjectBehaviour GetBehaviourResource()
    {
        var model = ResourceHolder.GetModelResourceObject(ModelResourceType.IceRoad);
        // The IceRoadBehaviour is added to the model when it is missing, because TryConnect,
        // Disconnect and DisconnectAll cast Behaviour to that type.
        if(model.GetComponent<TileObjectsBehaviour.IceRoadBehaviour>() == null)
        {
            model.AddComponent<TileObjectsBehaviour.IceRoadBehaviour>();
        }
        return model.GetComponent<TileObjectBehaviour>();
    }
}
