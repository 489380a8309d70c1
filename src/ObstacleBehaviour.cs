/*
 * Orients an obstacle by its info's angle, added about Y to the local rotation captured in Awake,
 * so repeated updates never stack.
 */
using UnityEngine;

public class ObstacleBehaviour : TileObjectBehaviour
{
    private Quaternion initRot;

    public void Awake()
    {
        initRot = transform.localRotation;
    }

    public override void ResetTileObjectLogic()
    {
    }

    protected override void UpdateInfo(TileObjectInfo info)
    {
        transform.localRotation = initRot;

        float rot = info.GetParam("angle");
        transform.Rotate(Vector3.up, rot);
    }

    public override void ResetTileObjectAnim()
    {
    }
}
