/*
 * A fixed tile that boils the water a truck carries; it holds no water itself, so it reports zero
 * Pure water.
 */
using UnityEngine;
using static RoadDirectionExtension;

[EditorClass("보일러", EditorImage.Boiler, EditorAlign.Bottom, EditorAlign.Right), TileObjTypeClass(TileObjectType.Boiler)]
public class WaterBoiler : TileObject
{
    public override WaterType WaterType { get { return WaterType.Pure; } }

    public override int Amount { get { return 0; } }

    public override bool CanDrag()
    {
        return false;
    }

    protected override void UpdateInfo(TileObjectInfo info, Vector2Int pos)
    {
        this.Pos = pos;
        this.InteractType = InteractType.EtcBfDest;
        this.ObjectType = TileObjectType.Boiler;
    }

    protected override void InnerResetTileObject()
    {
    }

    /// <summary>
    /// Only a truck carrying some unboiled water can use the boiler.
    /// </summary>
    public override bool Interactable(Truck truck)
    {
        return truck.WaterHolder.Amount > 0 && !truck.WaterHolder.IsBoiled;
    }

    /// <summary>
    /// Returns true when the truck's water is boiled after Boilwater runs.
    /// </summary>
    public override bool Interact(Truck truck)
    {
        truck.WaterHolder.Boilwater();
        return truck.WaterHolder.IsBoiled;
    }

    /// <summary>
    /// Saves only position and type, since the boiler has no settings to restore.
    /// </summary>
    public override TileObjectInfo GenerateInfo()
    {
        return new TileObjectInfo(this.pos, ObjectType);
    }

    /// <summary>
    /// The behaviour component is added to the model only when it is missing.
    /// </summary>
    public override TileObjectBehaviour GetBehaviourResource()
    {
        GameObject obj = ResourceHolder.GetModelResourceObject(ModelResourceType.WaterBoiler);
        if (obj.GetComponent<WaterBoilerBehaviour>() == null)
            obj.AddComponent<WaterBoilerBehaviour>();
        return obj.GetComponent<TileObjectBehaviour>();
    }
}
