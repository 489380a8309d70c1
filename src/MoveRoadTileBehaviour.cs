/*
 * Faces the tile along its info's move direction, starting from identity each time so repeated
 * updates do not stack.
 */
using UnityEngine;

public class MoveRoadTileBehaviour : TileObjectBehaviour
{
    public override void ResetTileObjectLogic()
    {
    }

    public override void ResetTileObjectAnim()
    {
    }

    protected override void UpdateInfo(TileObjectInfo info)
    {
        transform.rotation = Quaternion.identity;

        RoadDirection roadMoveDir = (RoadDirection)info.GetParam("moveDir");
        // Left keeps the unrotated model; Up, Right and Down add 90, 180 and 270 degrees about Y,
        // and any other value stays unrotated.
        switch (roadMoveDir)
        {
            case RoadDirection.Left:
                {
                }
                break;
            case RoadDirection.Up:
                transform.Rotate(Vector3.up, 90);
                break;
            case RoadDirection.Right:
                transform.Rotate(Vector3.up, 180);
                break;
            case RoadDirection.Down:
                transform.Rotate(Vector3.up, 270);
                break;
        }
    }
}
