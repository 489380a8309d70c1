/*
 * Placeholder behaviour: every hook is empty, so only the base class's setup and routines act.
 */
using UnityEngine;

public class TileObjectDummyBehaviour : TileObjectBehaviour
{
    public override void ResetTileObjectLogic()
    {
    }

    protected override void UpdateInfo(TileObjectInfo info)
    {
        
    }

    public override void ResetTileObjectAnim()
    {
    }
}
