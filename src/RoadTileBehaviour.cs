/*
 * Shows the road model that matches a road tile's type and entry direction, and drives a hint
 * sequence for that tile. Init stores the tile, hooks ChangeRoadPrefab to its change event and
 * builds six hidden models. Unlike the base Init, it hooks neither the tile's init and reset
 * events nor GamePlayer's reset event. The hint path hides the road, blocks change calls through
 * canInvokeChangeRoad and plays the beacon animation; HintAppear1 or MakeLikeAnimationPlayed then
 * shows the real type and lifts the block.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;

public class RoadTileBehaviour : TileObjectBehaviour
{
    private Dictionary<RoadType, GameObject> resourceObjHolder;

    public RoadTile RoadTile;
    /// <summary>
    /// Reports the RoadTile field as the tile object, because Init here never sets the base
    /// property.
    /// </summary>
    public override TileObject TileObject => RoadTile;

    public Material hintRoadMaterial;
    public GameObject hintBeacon;
    public Animation hintBeaconAppearAnimation;

    System.Action appearAnimFinishedDel;

    public override void Init(TileObject tile)
    {
        this.RoadTile = tile as RoadTile;

        this.RoadTile.ChangeRoadDel += ChangeRoadPrefab;

        this.LoadHoldResource();
    }

    public void HintOn()
    {
        hintBeacon.SetActive(true);
        // A world Y of 180 keeps the beacon independent of the rotation that ChangeRoadPrefab puts
        // on this transform.
        hintBeacon.transform.eulerAngles = new Vector3(0, 180, 0);

        foreach (GameObject model in resourceObjHolder.Values)
        {
            // Only the first MeshRenderer under each model changes, and assigning material gives
            // that renderer its own material instance.
            model.GetComponentInChildren<MeshRenderer>().material = hintRoadMaterial;
        }
    }

    public void ReadyForHintAppear()
    {
        SetRoadsVisible(RoadType.None);
        RoadTile.canInvokeChangeRoad = false;
    }

    public void PlayHintAppearAnim(System.Action whenFinished)
    {
        // The callback is kept until HintAppear1, which invokes it once and clears it.
        appearAnimFinishedDel = whenFinished;
        SetRoadsVisible(RoadType.None);
        hintBeaconAppearAnimation.Play("hintAppearAnim");
    }

    public void SetBeaconActiveForce()
    {
        hintBeacon.transform.GetChild(0).gameObject.SetActive(true);
    }

    public void HideRoad()
    {
        SetRoadsVisible(RoadType.None);
    }

    public void HintAppear0()
    {
        // Shows the model for the fixed entry direction paired with no exit, before HintAppear1
        // shows the full type.
        var tileType = this.RoadTile.FixedDirFrom.GetRoadTypeWith(RoadDirection.None);
        SetRoadsVisible(tileType);
    }

    public void HintAppear1()
    {
        SetRoadsVisible(this.RoadTile.Type);
        appearAnimFinishedDel?.Invoke();
        appearAnimFinishedDel = null;
        this.RoadTile.canInvokeChangeRoad = true;
    }

    /// <summary>
    /// Reaches the same end state as HintAppear1 without invoking or clearing the stored callback.
    /// </summary>
    public void MakeLikeAnimationPlayed()
    {
        SetRoadsVisible(this.RoadTile.Type);
        this.RoadTile.canInvokeChangeRoad = true;
    }

    private void OnDestroy()
    {
        if (RoadTile != null)
        {
            this.RoadTile.ChangeRoadDel -= ChangeRoadPrefab;
        }
    }

    /// <summary>
    /// Each model sits at the origin with a fixed local Y rotation, which combines with the parent
    /// rotation set by ChangeRoadPrefab; for example, Straight uses 90 and TurnRight 180.
    /// </summary>
    private void LoadHoldResource()
    {
        resourceObjHolder = new Dictionary<RoadType, GameObject>();
        GameObject straight = GameObject.Instantiate(ResourceHolder.GetModelResourceObject(ModelResourceType.Road_Straight), transform);
        straight.transform.localPosition = Vector3.zero;
        straight.transform.localRotation = Quaternion.Euler(0, 90f, 0f);
        resourceObjHolder.Add(RoadType.Straight, straight);
        straight.SetActive(false);

        GameObject turnLeft = GameObject.Instantiate(ResourceHolder.GetModelResourceObject(ModelResourceType.Road_Curve_Left), transform);
        turnLeft.transform.localPosition = Vector3.zero;
        turnLeft.transform.localRotation = Quaternion.Euler(0,-90f,0f);
        resourceObjHolder.Add(RoadType.TurnLeft, turnLeft);
        turnLeft.SetActive(false);

        GameObject turnRight = GameObject.Instantiate(ResourceHolder.GetModelResourceObject(ModelResourceType.Road_Curve_Right), transform);
        turnRight.transform.localPosition = Vector3.zero;
        turnRight.transform.localRotation = Quaternion.Euler(0,180f,0f);
        resourceObjHolder.Add(RoadType.TurnRight, turnRight);
        turnRight.SetActive(false);

        GameObject end = GameObject.Instantiate(ResourceHolder.GetModelResourceObject(ModelResourceType.Road_End), transform);
        end.transform.localPosition = Vector3.zero;
        end.transform.localRotation = Quaternion.Euler(0, 90f, 0f);
        resourceObjHolder.Add(RoadType.End, end);
        end.SetActive(false);

        GameObject start = GameObject.Instantiate(ResourceHolder.GetModelResourceObject(ModelResourceType.Road_StartPoint), transform);
        start.transform.localPosition = Vector3.zero;
        start.transform.localRotation = Quaternion.Euler(0, -90, 0f);
        resourceObjHolder.Add(RoadType.StartPoint, start);
        start.SetActive(false);

        GameObject endPoint = GameObject.Instantiate(ResourceHolder.GetModelResourceObject(ModelResourceType.Road_EndPoint), transform);
        endPoint.transform.localPosition = Vector3.zero;
        endPoint.transform.localRotation = Quaternion.Euler(0, -90f, 0f);
        resourceObjHolder.Add(RoadType.EndPoint, endPoint);
        endPoint.SetActive(false);
    }

    public void ChangeRoadPrefab(RoadType type, RoadDirection from, RoadDirection to)
    {
        SetRoadsVisible(type);
        // Only the entry direction matters here, and it turns this whole transform rather than the
        // model; to is ignored.
        float angle = from.GetDirAngle();
        transform.localRotation = Quaternion.Euler(0, angle, 0);
    }

    private void SetRoadsVisible(RoadType type)
    {
        // A type with no model, such as None, hides every model, which is how the hint methods
        // clear the road.
        foreach (KeyValuePair<RoadType, GameObject> obj in this.resourceObjHolder)
        {
            if (obj.Key == type)
            {
                obj.Value.SetActive(true);
            }
            else
                obj.Value.SetActive(false);
        }
    }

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
