/*
 * A static obstacle whose level data holds a model type number and an angle; both are stored and
 * written back unchanged. GetBehaviourResource picks the model by type number and falls back to
 * Obstacle1 when none is found.
 */
using UnityEngine;

public class ObstacleObject : TileObject
{
    private int typeNum;
    private int angle;

    protected override void InnerResetTileObject()
    {
    }

    public override TileObjectInfo GenerateInfo()
    {
        var info = new TileObjectInfo(pos, ObjectType);
        info.SetParam("type", typeNum);
        info.SetParam("angle", angle);

        return info;
    }

    protected override void UpdateInfo(TileObjectInfo info, Vector2Int pos)
    {
        typeNum = info.GetParam("type");
        angle = info.GetParam("angle");
        this.pos = pos;
    }


    public override TileObjectBehaviour GetBehaviourResource()
    {
        var model = ResourceHolder.GetModelResourceObject(ResourceHolder.GetObstacleType(typeNum));
        if(model == null)
            model = ResourceHolder.GetModelResourceObject(ModelResourceType.Obstacle1);

        return model.GetComponent<ObstacleBehaviour>();
    }
}
