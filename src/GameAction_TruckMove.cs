/*
 * Moves the truck half a tile in the given direction and waits for that coroutine; it drives
 * GamePlayer's tileMap truck, not the truck passed in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameAction_TruckMove : GameAction
{
    private RoadDirection dir;
    private Truck truck;
    private WaterSource source;
    public GameAction_TruckMove(Truck truck, RoadDirection dir)
    {
        this.dir = dir;
        this.truck = truck;
    }

    protected override IEnumerator InnerRun()
    {
        var truckB = GamePlayer.Instance.tileMap.truck.Behaviour;
        yield return GamePlayer.Instance.StartCoroutine(truckB.TruckMoveHalf(dir));
    }
}
