/*
 * A water source that a truck draws from; it starts full at its saved max and counts as complete
 * once drained to zero. Max and water type are saved and loaded as params. The current amount
 * isn't saved, so a reload starts full again.
 */
using UnityEngine;

[EditorClass("모닥불", EditorImage.WaterSource, EditorAlign.Bottom), TileObjTypeClass(TileObjectType.WaterSource)]
public class WaterSource : TileObject
{
	protected WaterStateHolder waterHolder;
	public override WaterType WaterType => waterHolder.WaterType;
	public override int Amount { get { return waterHolder.Amount; } }
    public int Max { get { return waterHolder.Max; } }
	public override bool CanDrag()
	{
		return false;
	}

	/// <summary>
	/// Builds the holder once; Init then sets amount equal to max on every load.
	/// </summary>
	protected override void UpdateInfo(TileObjectInfo info, Vector2Int pos)
	{
		this.Pos = pos;
		this.InteractType = InteractType.Source;
		if (waterHolder == null)
        {
			waterHolder = new WaterStateHolder(
				info.GetParam("max"),
				info.GetParam("max"),
				(WaterType)info.GetParam("waterType"),
				false
				);
		}
		waterHolder.Init(
			info.GetParam("max"),
			info.GetParam("max"),
			(WaterType)info.GetParam("waterType"),
			false
			);
	}

	protected override void InnerResetTileObject()
	{
		waterHolder.Reset();
	}

	public override bool IsComplete()
	{
		return waterHolder.Amount == 0;
	}

    /// <summary>
    /// A truck may draw only when its holder reports the source water as mixable.
    /// </summary>
    public override bool Interactable(Truck truck)
    {
		return truck.WaterHolder.IsMixable(this.waterHolder);
    }

    /// <summary>
    /// The truck takes what AddWater accepts, and the source loses exactly that much. The result
    /// also checks the water type, so a draw that changes the truck's type without changing its
    /// amount still counts as a change.
    /// </summary>
    public override bool Interact(Truck truck)
	{
		WaterType prevType = truck.WaterHolder.WaterType;
		int prevAmount = truck.WaterHolder.Amount;
		int accept = truck.WaterHolder.AddWater(waterHolder.Amount, waterHolder);
		waterHolder.SubWater(accept);
		return truck.WaterHolder.Amount != prevAmount || truck.WaterHolder.WaterType != prevType;
	}

	public override TileObjectInfo GenerateInfo()
	{
		TileObjectInfo info = new TileObjectInfo(this.pos, ObjectType);
		info.SetParam("max", waterHolder.Max);
		info.SetParam("waterType", (int)waterHolder.WaterType);
		return info;
	}

    /// <summary>
    /// Picks the model by water type and Max: Max 1 and 2 pick the _1 and _2 models, and any other
    /// value picks _3, so Purple with Max 4 gives WaterSource_Purple_3. An unknown type or a
    /// missing model falls back to WaterSource_Blue_1.
    /// </summary>
    public override TileObjectBehaviour GetBehaviourResource()
    {
        ModelResourceType type = ModelResourceType.WaterSource_Blue_1;
        if (this.WaterType == WaterType.Pure)
        {
            if (Max == 1) type = ModelResourceType.WaterSource_Blue_1;
            else if (Max == 2) type = ModelResourceType.WaterSource_Blue_2;
            else type = ModelResourceType.WaterSource_Blue_3;
        }
        else if (this.WaterType == WaterType.Purple)
        {
            if            (Max == 1) type = ModelResourceType.WaterSource_Purple_1;
            else if (Max == 2) type = ModelResourceType.WaterSource_Purple_2;
            else type = ModelResourceType.WaterSource_Purple_3;
        }
        else if (this.WaterType == WaterType.Yellow)
        {
            if      (Max == 1) type = ModelResourceType.WaterSource_Yellow_1;
            else if (Max == 2) type = ModelResourceType.WaterSource_Yellow_2;
            else type = ModelResourceType.WaterSource_Yellow_3;
        }
        else if (this.WaterType == WaterType.Red)
        {
            if (Max == 1) type = ModelResourceType.WaterSource_Red_1;
            else if (Max == 2) type = ModelResourceType.WaterSource_Red_2;
            else type = ModelResourceType.WaterSource_Red_3;
        }
        else
        {
            type = ModelResourceType.WaterSource_Blue_1;
        }
        GameObject obj = ResourceHolder.GetModelResourceObject(type);
        if (obj == null)
            obj = ResourceHolder.GetModelResourceObject(ModelResourceType.WaterSource_Blue_1);
        if (obj.GetComponent<WaterSourceBehaviour>() == null)
            obj.AddComponent<WaterSourceBehaviour>();
        return obj.GetComponent<WaterSourceBehaviour>();
    }
}
