/*
 * Shows one of four road models on a tile and spins the whole tile in animated steps. Init hooks
 * ChangeRoadPrefab to the road tile's change event and builds the hidden models. base.Init then
 * pushes the tile's info, which reads the start and end directions and resets through
 * ResetTileObjectLogic. RotateIt turns this transform from curDir to a new direction, and
 * ResetTileObjectLogic undoes that turn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HarryPotterCurveBehaviour : TileObjectBehaviour
{
    private Dictionary<RoadType, GameObject> resourceObjHolder;

    public RoadTile RoadTile;

    private RoadDirection initFrom;

    private RoadDirection initTo;

    private RoadDirection curDir;


    public override void Init(TileObject tile)
    {
        this.RoadTile = tile as RoadTile;

        this.RoadTile.ChangeRoadDel += ChangeRoadPrefab;

        // This must run before base.Init, because base.Init calls UpdateInfo, which reaches
        // ChangeRoadPrefab and needs the models built.
        this.LoadHoldResource();

        base.Init(tile);
    }

    private void OnDestroy()
    {
        if (RoadTile != null)
        {
            this.RoadTile.ChangeRoadDel -= ChangeRoadPrefab;
        }
    }

    /// <summary>
    /// The keys are Straight, TurnLeft, TurnRight and End, so any other RoadType passed to
    /// ChangeRoadPrefab hides all four models.
    /// </summary>
    private void LoadHoldResource()
    {
        resourceObjHolder = new Dictionary<RoadType, GameObject>();
        GameObject straight = GameObject.Instantiate(Resources.Load<GameObject>("Prefab/road_straight_32vox"), transform);
        resourceObjHolder.Add(RoadType.Straight, straight);
        straight.SetActive(false);

        GameObject turnLeft = GameObject.Instantiate(Resources.Load<GameObject>("Prefab/road_curve_left"), transform);
        resourceObjHolder.Add(RoadType.TurnLeft, turnLeft);
        turnLeft.SetActive(false);

        GameObject turnRight = GameObject.Instantiate(Resources.Load<GameObject>("Prefab/road_curve_right"), transform);
        resourceObjHolder.Add(RoadType.TurnRight, turnRight);
        turnRight.SetActive(false);

        GameObject end = GameObject.Instantiate(Resources.Load<GameObject>("Prefab/road_end"), transform);
        resourceObjHolder.Add(RoadType.End, end);
        end.SetActive(false);
    }

    public void ChangeRoadPrefab(RoadType type, RoadDirection from, RoadDirection to)
    {
        foreach (KeyValuePair<RoadType, GameObject> obj in this.resourceObjHolder)
        {
            if (obj.Key == type)
            {
                obj.Value.SetActive(true);

                // The entry direction sets the model's rotation; when there is no entry, the exit
                // direction sets it instead.
                float angle = from.GetDirAngle();
                if (from == RoadDirection.None)
                {
                    angle = to.GetDirAngle();
                }

                obj.Value.transform.localRotation = Quaternion.Euler(0, angle, 0);
            }
            else
            {
                obj.Value.SetActive(false);
            }
        }
    }

    protected override void UpdateInfo(TileObjectInfo info)
    {
        initFrom = (RoadDirection)info.GetParam("dirFrom");
        initTo = (RoadDirection)info.GetParam("dirTo");
        curDir = initFrom;
        ResetTileObjectLogic();
    }

    public override void ResetTileObjectLogic()
    {
        var roadType = initFrom.GetRoadTypeWith(initTo);
        this.ChangeRoadPrefab(roadType, initFrom, initTo);
        transform.localRotation = Quaternion.identity;
        curDir = initFrom;
    }

    public override void ResetTileObjectAnim()
    {
    }

    public IEnumerator RotateIt(RoadDirection roadFrom)
    {
        // curDir changes before the animation runs, so the next call measures from the new
        // direction. The tile turns by minus the angle difference, and a zero difference skips the
        // loop.
        float destAngle = roadFrom.GetDirAngle() - curDir.GetDirAngle();
        float sign = 1;
        curDir = roadFrom;
        if (destAngle < 0)
        {
            sign = -1;
            destAngle = -destAngle;
        }
        float angle = 0;
        // 90 degree spend time (totalstep*fixeddeltatime)
        float moveAngle = 90f / GlobalVariables.TruckMoveTime;

        while (angle != destAngle)
        {
            // The step is clamped to the remaining angle so the last step does not overshoot.
            float delta = Mathf.Min((destAngle - angle), moveAngle * Time.fixedDeltaTime);
            angle += delta;
            this.gameObject.transform.Rotate(Vector3.up, -delta * sign);
            yield return new WaitForFixedUpdate();
        }
        yield return null;
    }
}
