/*
 * Plays a truck-boiler interaction: shows the direction indicator at the boiler's tile, starts the
 * boiler animation with the truck's amount and the boiler's water type without waiting for it, and
 * ends when the truck's BoilWater coroutine finishes. The two animations run side by side.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameAction_WaterBoilerInteract : GameAction
{
    private RoadDirection dir;
    private Truck truck;
    private WaterBoiler boiler;
    private ActionInfo truckInfo, boilerInfo;
    private RoadDirection indDir;
    public GameAction_WaterBoilerInteract(Truck truck, ActionInfo truckInfo, WaterBoiler boiler, ActionInfo boilerInfo, RoadDirection indDir)
    {
        this.truck = truck;
        this.boiler = boiler;
        this.truckInfo = truckInfo;
        this.boilerInfo = boilerInfo;
        this.indDir = indDir;
    }

    protected override IEnumerator InnerRun()
    {
        var truckB = truck.Behaviour;
        var boilerB = boiler.Behaviour;
        GamePlayer.Instance.tileMap.ShowIndicatorAnim(boiler.Pos, indDir);
        GamePlayer.Instance.StartCoroutine(boilerB.PlayAnimation(truckInfo.Amount, boilerInfo.WaterType, truckB));
        yield return GamePlayer.Instance.StartCoroutine(truckB.BoilWater());
    }
}
