/*
 * Calls the truck behaviour's TruckInTunnel or TruckOutTunnel, chosen by intoTunnel, and then ends
 * after one frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameAction_TruckTunnel : GameAction
{
    private Truck truck;
    private bool intoTunnel;
    public GameAction_TruckTunnel(Truck truck, bool intoTunnel)
    {
        this.truck = truck;
        this.intoTunnel = intoTunnel;
    }

    protected override IEnumerator InnerRun()
    {
        var truckB = truck.Behaviour;
        if(intoTunnel)
            truckB.TruckInTunnel();
        else
            truckB.TruckOutTunnel();
        yield return null;
    }
}
