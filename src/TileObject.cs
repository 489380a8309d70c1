/*
 * The base for every object placed on a tile. Init stores the position and type, lets the subclass
 * read its parameters through UpdateInfo, then fires InitDel. ResetTileObject runs the subclass
 * reset, then ResetDel. Virtual members default to an inert object that cannot connect, be drawn
 * or interact, while GenerateInfo must be supplied so every object can be saved.
 */
using UnityEngine;

public abstract class TileObject : IMovableTile
{
    public TileObjectBehaviour Behaviour;
    protected Vector2Int pos;
    public InteractType InteractType;
    public TileObjectType ObjectType;
    public bool AllowInteractOtherOn = true;
    public bool IsRemoveOnImmediateClear = true;

    public delegate void VoidDel();

    public delegate void InfoDel(TileObjectInfo info);

    /// <summary>
    /// No-op defaults, so listeners can be added with += and the delegates called without null
    /// checks.
    /// </summary>
    public InfoDel InitDel = info => { };
    public VoidDel ResetDel = () => { };

    public Vector2Int Pos
    {
        get => pos;
        set => pos = value;
    }

    public Vector2Int GetPos()
    {
        return pos;
    }

    public virtual int Amount {
        get
        {
            return 0;
        }
    }

    public virtual WaterType WaterType
    {
        get
        {
            return WaterType.Poison;
        }
    }

    protected abstract void UpdateInfo(TileObjectInfo info, Vector2Int pos);
    protected abstract void InnerResetTileObject();

    public void Init(TileObjectInfo info, Vector2Int pos)
    {
        this.pos = pos;
        // The type is set before UpdateInfo so that subclasses can overwrite it, as IceRoad and
        // SwitchTileObject do.
        ObjectType = info.ObjectType;

        UpdateInfo(info, pos);

        // InitDel runs last, after all subclass state has been loaded.
        InitDel(info);
    }

    public virtual bool IsComplete()
    {
        return false;
    }

    public void ResetTileObject()
    {
        InnerResetTileObject();

        ResetDel();
    }

    public virtual bool Interactable(Truck truck)
    {
        return false;
    }

    public virtual bool Interact(Truck truck)
    {
        return false;
    }

    public virtual bool CanDrag()
    {
        return true;
    }

    public virtual GameAction Actuate()
    {
        return null;
    }

    public virtual bool TryConnect(IMovableTile tile)
    {
        return false;
    }

    public virtual void Disconnect(IMovableTile tile)
    {
    }

    public bool IsDrawableDirection(RoadDirection dir)
    {
        // Passes null as the source tile, so overrides of the two-argument form must accept a null
        // tileFrom.
        return IsDrawableDirection(null, dir);
    }

    public virtual bool CanGoFrom(IMovableTile tile)
    {
        return true;
    }

    public virtual RoadDirection GetNextDirectionComeFrom(RoadDirection from)
    {
        return RoadDirection.None;
    }

    public virtual RoadType GetRoadType()
    {
        return RoadType.None;
    }

    public virtual bool IsDrawable()
    {
        return false;
    }

    public virtual bool IsConnectable()
    {
        return false;
    }

    public virtual bool IsConnectWith(Vector2Int tPos)
    {
        return false;
    }

    public bool IsConnectWith(IMovableTile tile)
    {
        // tile must be non-null.
        return IsConnectWith(tile.GetPos());
    }

    public virtual void DisconnectAll()
    {

    }

    public virtual bool IsDrawableDirection(TileObject tileFrom, RoadDirection dir)
    {
        return false;
    }

    public virtual Vector2Int GetNextPosComeFrom(RoadDirection from)
    {
        // The default is the object's own position, meaning no onward step.
        return pos;
    }

    public virtual TileObjectBehaviour GetBehaviourResource() => null;

    public abstract TileObjectInfo GenerateInfo();

    public virtual bool TryFixConnect(RoadDirection dir)
    {
        return false;
    }
}
