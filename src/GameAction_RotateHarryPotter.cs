/*
 * Starts rotating a HarryPotterCurveBehaviour road from the given direction and finishes after one
 * frame without waiting, so AllowNextAction is set while the rotation still plays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameAction_RotateHarryPotter : GameAction
{
    private RoadDirection from;
    private RoadDirection to;
    private RoadTile road;

    public GameAction_RotateHarryPotter(RoadTile road, RoadDirection from, RoadDirection to)
    {
        this.from = from;
        this.to = to;
        this.road = road;
    }

    protected override IEnumerator InnerRun()
    {
        HarryPotterCurveBehaviour behaviour = road.Behaviour as HarryPotterCurveBehaviour;
        GamePlayer.Instance.StartCoroutine(behaviour.RotateIt(from));
        yield return null;
    }
}
