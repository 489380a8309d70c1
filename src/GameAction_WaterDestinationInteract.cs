/*
 * Plays a truck delivering water to a destination: shows the indicator at the destination's tile,
 * starts the destination's animation with its own amount and water type, and waits only for the
 * truck's give animation, which receives the destination's info and behaviour. Both animations run
 * at the same time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameAction_WaterDestinationInteract : GameAction
{
    private RoadDirection dir;
    private Truck truck;
    private WaterDestination dest;
    private ActionInfo truckInfo, destInfo;
    private RoadDirection indDir;
    public GameAction_WaterDestinationInteract(Truck truck, ActionInfo truckInfo, WaterDestination dest, ActionInfo destInfo, RoadDirection indDir)
    {
        this.truck = truck;
        this.dest = dest;
        this.truckInfo = truckInfo;
        this.destInfo = destInfo;
        this.indDir = indDir;
    }

    protected override IEnumerator InnerRun()
    {
        var truckB = truck.Behaviour;
        var destB = dest.Behaviour;
        GamePlayer.Instance.tileMap.ShowIndicatorAnim(dest.Pos, indDir);
        GamePlayer.Instance.StartCoroutine(destB.PlayAnimation(destInfo.Amount, destInfo.WaterType, truckB));
        yield return GamePlayer.Instance.StartCoroutine(truckB.PlayGiveAnim(truckInfo.Amount, truckInfo.WaterType, destInfo, destB as WaterDestinationBehaviour));
    }
}
