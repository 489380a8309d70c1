/*
 * Waits one frame, snaps the map's truck onto tile pos, then waits one more frame, with no
 * animation between the two positions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameAction_TruckTeleport : GameAction
{
    private Truck truck;
    private Vector2Int pos;

    public GameAction_TruckTeleport(Truck truck, Vector2Int pos)
    {
        this.truck = truck;
        this.pos = pos;
    }

    protected override IEnumerator InnerRun()
    {
        yield return null;
        GamePlayer.Instance.tileMap.truck.Behaviour.SetPositionOnTilePos(pos);
        yield return null;
    }
}
