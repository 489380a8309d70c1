/*
 * A tile behaviour with empty update and reset hooks, relying wholly on the base class.
 */
using UnityEngine;

public class SwitchTileBehaviour : TileObjectBehaviour
{
    protected override void UpdateInfo(TileObjectInfo info)
    {
        
    }

    public override void ResetTileObjectLogic()
    {
       
    }

    public override void ResetTileObjectAnim()
    {
    }
}
