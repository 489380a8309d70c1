/*
 * A water tank that a truck fills; it is complete once its amount reaches its capacity, which
 * Require reports. GenerateInfo writes the tank's max, amount, water type and boiled flag, and
 * UpdateInfo reads them back. GetBehaviourResource chooses the model from the same values.
 */
using UnityEngine;

[EditorClass("물탱크", EditorImage.Destination, EditorAlign.Bottom), TileObjTypeClass(TileObjectType.WaterDestination)]
public class WaterDestination : TileObject
{
	/// <summary>
	/// Created on the first UpdateInfo and reused afterwards; every other member reads it, so
	/// UpdateInfo must run before them.
	/// </summary>
	protected WaterStateHolder waterHolder;
	public override WaterType WaterType { get { return waterHolder.WaterType; } }

    public override int Amount
    {
        get{ return waterHolder.Amount; }
    }
    public int Require { get { return waterHolder.Max; } }
    public bool IsBoiled { get { return waterHolder.IsBoiled; } }

	public override bool CanDrag()
	{
		return false;
	}

	/// <summary>
	/// Complete only when the tank is at exactly full capacity.
	/// </summary>
	public override bool IsComplete()
	{
		return waterHolder.Amount == waterHolder.Max;
	}

    protected override void UpdateInfo(TileObjectInfo info, Vector2Int pos)
    {
        this.Pos = pos;
        this.InteractType = InteractType.Destination;
        // The holder is built once, and Init then runs on every load, so the same instance keeps
        // serving after a reload.
        if (waterHolder == null)
        {
            waterHolder = new WaterStateHolder(info.GetParam("max"), info.GetParam("amount"), (WaterType)info.GetParam("waterType"), false);
        }
        // Any saved value of 1 or more counts as boiled, matching the 1 and 0 that GenerateInfo
        // writes.
        bool boiled = info.GetParam("boiled") >= 1;
        waterHolder.Init(info.GetParam("max"), info.GetParam("amount"), (WaterType)info.GetParam("waterType"), boiled);
    }

    protected override void InnerResetTileObject()
	{
		waterHolder.Reset();
	}

    /// <summary>
    /// IsAcceptable on the tank's holder decides acceptance, given the truck's holder.
    /// </summary>
    public override bool Interactable(Truck truck)
    {
        return this.waterHolder.IsAcceptable(truck.WaterHolder);
    }

    /// <summary>
    /// AddWater reports how much the tank took, and exactly that is taken from the truck. If the
    /// tank accepts 2 of a truck's 3, the truck keeps 1 and the call returns true; if it accepts 0,
    /// nothing changes and the call returns false.
    /// </summary>
    public override bool Interact(Truck truck)
    {
        int prevAmount = truck.WaterHolder.Amount;
        int accept = waterHolder.AddWater(truck.WaterHolder.Amount,truck.WaterHolder);
        truck.WaterHolder.SubWater(accept);
        return truck.WaterHolder.Amount != prevAmount;
    }

    public override TileObjectInfo GenerateInfo()
    {
        TileObjectInfo info = new TileObjectInfo(this.pos, ObjectType);
        info.SetParam("max", waterHolder.Max);
        info.SetParam("amount", waterHolder.Amount);
        info.SetParam("waterType", (int)waterHolder.WaterType);
        info.SetParam("boiled", waterHolder.IsBoiled == true ? 1 : 0);
        return info;
    }

    /// <summary>
    /// The model depends on boiled state, water type and Require. Require 1 and 2 pick the _1 and
    /// _2 models, and any other value, 0 included, picks _3; an unboiled Red tank needing 5 uses
    /// WaterDestination_Red_3. A water type outside the four checked keeps WaterDestination_Blue_1.
    /// </summary>
    public override TileObjectBehaviour GetBehaviourResource()
    {
        ModelResourceType type = ModelResourceType.WaterDestination_Blue_1;
        if (IsBoiled == true)
        {
            if (this.WaterType == WaterType.Pure)
            {
                if (Require == 1) type = ModelResourceType.WaterBoilDestination_Blue_1;
                else if (Require == 2) type = ModelResourceType.WaterBoilDestination_Blue_2;
                else type = ModelResourceType.WaterBoilDestination_Blue_3;
            }
            else if (this.WaterType == WaterType.Purple)
            {
                if (Require == 1) type = ModelResourceType.WaterBoilDestination_Purple_1;
                else if (Require == 2) type = ModelResourceType.WaterBoilDestination_Purple_2;
                else type = ModelResourceType.WaterBoilDestination_Purple_3;
            }
            else if (this.WaterType == WaterType.Yellow)
            {
                if (Require == 1) type = ModelResourceType.WaterBoilDestination_Yellow_1;
                else if (Require == 2) type = ModelResourceType.WaterBoilDestination_Yellow_2;
                else type = ModelResourceType.WaterBoilDestination_Yellow_3;
            }
            else if (this.WaterType == WaterType.Red)
            {
                if (Require == 1) type = ModelResourceType.WaterBoilDestination_Red_1;
                else if (Require == 2) type = ModelResourceType.WaterBoilDestination_Red_2;
                else type = ModelResourceType.WaterBoilDestination_Red_3;
            }
        }
        else
        {
            if (this.WaterType == WaterType.Pure)
            {
                if (Require == 1) type = ModelResourceType.WaterDestination_Blue_1;
                else if (Require == 2) type = ModelResourceType.WaterDestination_Blue_2;
                else type = ModelResourceType.WaterDestination_Blue_3;
            }
            else if (this.WaterType == WaterType.Purple)
            {
                if (Require == 1) type = ModelResourceType.WaterDestination_Purple_1;
                else if (Require == 2) type = ModelResourceType.WaterDestination_Purple_2;
                else type = ModelResourceType.WaterDestination_Purple_3;
            }
            else if (this.WaterType == WaterType.Yellow)
            {
                if (Require == 1) type = ModelResourceType.WaterDestination_Yellow_1;
                else if (Require == 2) type = ModelResourceType.WaterDestination_Yellow_2;
                else type = ModelResourceType.WaterDestination_Yellow_3;
            }
            else if (this.WaterType == WaterType.Red)
            {
                if (Require == 1) type = ModelResourceType.WaterDestination_Red_1;
                else if (Require == 2) type = ModelResourceType.WaterDestination_Red_2;
                else type = ModelResourceType.WaterDestination_Red_3;
            }
        }
        // If the chosen model can't be found, WaterDestination_Blue_1 is used instead, and
        // WaterDestinationBehaviour is added only when missing.
        GameObject obj = ResourceHolder.GetModelResourceObject(type);
        if (obj == null)
            obj = ResourceHolder.GetModelResourceObject(ModelResourceType.WaterDestination_Blue_1);
        if (obj.GetComponent<WaterDestinationBehaviour>() == null)
            obj.AddComponent<WaterDestinationBehaviour>();
        return obj.GetComponent<WaterDestinationBehaviour>();
    }
}
