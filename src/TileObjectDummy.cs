/// <summary>
/// A placeholder tile object that cannot be dragged, reads no parameters, saves as type None and
/// takes its behaviour from the None model resource.
/// </summary>
public class TileObjectDummy : TileObject
{
    protected override void InnerResetTileObject()
    {

    }
    public override TileObjectInfo GenerateInfo()
    {
        return new TileObjectInfo(pos, TileObjectType.None);
    }

    public override bool CanDrag()
    {
        return false;
    }

    protected override void UpdateInfo(TileObjectInfo info, UnityEngine.Vector2Int pos)
    {
    }

    public override TileObjectBehaviour GetBehaviourResource()
    {
        return ResourceHolder.GetModelResourceObject(ModelResourceType.None).GetComponent<TileObjectDummyBehaviour>();
    }
}
