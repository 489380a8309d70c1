/*
 * Jumps the map's truck to tile pos along an arc lasting four truck-move times, then snaps it onto
 * that tile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameAction_TruckTrampoline : GameAction
{
    private Truck truck;
    private Vector2Int pos;

    public GameAction_TruckTrampoline(Truck truck, Vector2Int pos)
    {
        this.truck = truck;
        this.pos = pos;
    }

    protected override IEnumerator InnerRun()
    {
        yield return null;
        var truckB = GamePlayer.Instance.tileMap.truck.Behaviour;
        Vector3 startPos = truckB.transform.position;
        Vector3 endPos = GamePlayer.Instance.tileMap.GetTilePosAt(pos);
        float timer = 0;
        float MaxTime = GlobalVariables.TruckMoveTime * 4;
        Vector3 curPos = new Vector3();
        timer += Time.deltaTime;
        while(timer < MaxTime)
        {
            curPos.x = Mathf.Lerp(startPos.x, endPos.x, timer  / MaxTime);
            curPos.z = Mathf.Lerp(startPos.z, endPos.z, timer / MaxTime);
            // The sine of pi times progress rises from 0 to 1 at the midpoint and falls back to 0,
            // so the height goes from 6 up to 106 and back toward 6.
            float t = Mathf.Sin(Mathf.PI * timer / MaxTime);
            curPos.y = t * 100f+ 6f;
            truckB.transform.position = curPos;
            truckB.UpdateUIPosition();
            timer += Time.deltaTime;
            yield return null;
        }
        // The loop ends just short of full progress, so the height is reset to 6 here and
        // SetPositionOnTilePos puts the truck exactly on the tile.
        curPos.y = 6;
        truckB.transform.position = curPos;
        truckB.SetPositionOnTilePos(pos);

        yield return null;
    }
}
