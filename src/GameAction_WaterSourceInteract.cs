/*
 * Plays a truck taking water from a source: shows the indicator at the source's tile, starts the
 * source's animation with its own amount and water type, and waits only for the truck's receive
 * animation, which receives the source's info and behaviour. Both animations run at the same time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameAction_WaterSourceInteract : GameAction
{
    private RoadDirection dir;
    private Truck truck;
    private WaterSource source;
    private ActionInfo truckInfo, sourceInfo;
    private RoadDirection indDir;
    public GameAction_WaterSourceInteract(Truck truck, ActionInfo truckInfo, WaterSource source, ActionInfo sourceInfo, RoadDirection indDir)
    {
        this.truck = truck;
        this.source = source;
        this.truckInfo = truckInfo;
        this.sourceInfo = sourceInfo;
        this.indDir = indDir;
    }

    protected override IEnumerator InnerRun()
    {
        var truckB = truck.Behaviour;
        var sourceB = source.Behaviour;
        GamePlayer.Instance.tileMap.ShowIndicatorAnim(source.Pos, indDir);
        GamePlayer.Instance.StartCoroutine(sourceB.PlayAnimation(sourceInfo.Amount, sourceInfo.WaterType, truckB));
        yield return GamePlayer.Instance.StartCoroutine(truckB.PlayReceiveAnim(truckInfo.Amount, truckInfo.WaterType, sourceInfo, sourceB as WaterSourceBehaviour));
    }
}
