/*
 * Turns a trampoline toward its landing cell, which is read from the x and y parameters of its
 * info.
 */
using UnityEngine;

public class TrampolineBehaviour : TileObjectBehaviour
{
    protected override void UpdateInfo(TileObjectInfo info)
    {
        // Interpret info
        Vector2Int posFrom = info.Pos;
        Vector2Int posTo = new Vector2Int(info.GetParam("x"), info.GetParam("y"));
        // The direction runs from the tile's own position to the landing cell. Left keeps the
        // unrotated model, while Up, Right and Down add 90, 180 and 270 degrees about Y.
        RoadDirection trampDir = posFrom.GetDirectionPosTo(posTo);

        RotateModel(trampDir);
    }

    private void RotateModel(RoadDirection dir)
    {
        transform.rotation = Quaternion.identity;
        switch (dir)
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

    public override void ResetTileObjectLogic()
    {
    }

    public override void ResetTileObjectAnim()
    {
    }
}
