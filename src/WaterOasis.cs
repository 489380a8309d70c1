/*
 * A water source whose capacity is always 12 and which starts full, whatever max the saved data
 * holds; only the water type is read from that data. Draining and completion work as in
 * WaterSource.
 */
using UnityEngine;

[EditorClass("나무", EditorImage.WaterOasis, EditorAlign.Bottom), TileObjTypeClass(TileObjectType.WaterSource)]
public class WaterOasis : WaterSource
{
    protected override void UpdateInfo(TileObjectInfo info, Vector2Int pos)
    {
        this.Pos = pos;
        this.InteractType = InteractType.Source;
        if (waterHolder == null)
        {
            // Capacity and starting amount are fixed at 12 here and again in the Init call below,
            // so a saved max has no effect.
            waterHolder = new WaterStateHolder(12, 12, (WaterType)info.GetParam("waterType"), false);
        }
        this.Pos = pos;
        this.InteractType = InteractType.Source;
        waterHolder.Init(12, 12, (WaterType)info.GetParam("waterType"), false);
    }

    public override bool Interact(Truck truck)
    {
        WaterType prevType = truck.WaterHolder.WaterType;
        int prevAmount = truck.WaterHolder.Amount;
        int accept = truck.WaterHolder.AddWater(waterHolder.Amount, waterHolder);
        waterHolder.SubWater(accept);

        return truck.WaterHolder.Amount != prevAmount || truck.WaterHolder.WaterType != prevType;
    }
    /// <summary>
    /// Writes max even though UpdateInfo here ignores it on load.
    /// </summary>
    public override TileObjectInfo GenerateInfo()
    {
        TileObjectInfo info = new TileObjectInfo(this.pos, ObjectType);
        info.SetParam("max", waterHolder.Max);
        info.SetParam("waterType", (int)waterHolder.WaterType);
        return info;
    }

    /// <summary>
    /// Chooses the oasis model by water type, defaulting to the blue one. A missing model falls
    /// back to WaterSource_Blue_1, and WaterOasisBehaviour is added only when missing.
    /// </summary>
    public override TileObjectBehaviour GetBehaviourResource()
    {
        ModelResourceType type = ModelResourceType.WaterOasis_Blue;
        if (this.WaterType == WaterType.Pure) type = ModelResourceType.WaterOasis_Blue;
        else if (this.WaterType == WaterType.Purple) type = ModelResourceType.WaterOasis_Purple;
        else if (this.WaterType == WaterType.Yellow) type = ModelResourceType.WaterOasis_Yellow;
        else if (this.WaterType == WaterType.Red) type = ModelResourceType.WaterOasis_Red;
        GameObject obj = ResourceHolder.GetModelResourceObject(type);
        if (obj == null)
            obj = ResourceHolder.GetModelResourceObject(ModelResourceType.WaterSource_Blue_1);
        if (obj.GetComponent<WaterOasisBehaviour>() == null)
            obj.AddComponent<WaterOasisBehaviour>();
        return obj.GetComponent<WaterOasisBehaviour>();
    }
}
