using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene side of the truck: plays the queued run on the board and shows the water it carries as
/// cargo models and a WaterUI. The run is worked out before it is played, so the Truck model
/// already holds the end state; what is shown comes from the values each action passes.
/// </summary>
public class TruckBehaviour : MonoBehaviour
{
    /// <summary>
    /// Height of the truck above a tile; the trampoline jump lands on the same height.
    /// </summary>
    private const float groundHeight = 6f;
    private const float landingHeight = 150f;
    private const float landingTime = 1f;
    private const float launchHeight = 300f;
    /// <summary>
    /// How far the truck sinks driving into a tunnel; fully sunk it is hidden.
    /// </summary>
    private const float tunnelDepth = 16f;
    private const float failShakeTime = 0.5f;

    private Truck truck;
    private TileScript startTile;

    private List<ResourceAnimator> cargo;
    private TruckAmountIndicator amountIndicator;
    private ParticleSystem[] jets;

    /// <summary>
    /// True while the truck stands on a tile centre. Between moves it otherwise waits on the edge
    /// it leaves its tile by, since each step drives from the entry edge of a tile to its exit
    /// edge in two half moves.
    /// </summary>
    private bool atTileCenter;
    private bool inTunnel;
    private float tunnelOffset;
    private bool modelVisible = true;

    private int shownAmount;
    private WaterType shownType;
    private bool shownBoiled;

    /// <summary>
    /// Binds the model and stands the truck on the start tile. The editor calls it again after a
    /// capacity change, so the previous binding is dropped first.
    /// </summary>
    public void Init(Truck truck, TileScript startTile)
    {
        if (this.truck != null)
        {
            this.truck.ResetDel -= ResetTruck;
        }
        this.truck = truck;
        this.startTile = startTile;
        truck.ResetDel += ResetTruck;

        if (cargo == null)
        {
            cargo = new List<ResourceAnimator>(GetComponentsInChildren<ResourceAnimator>(true));
            var indicators = GetComponentsInChildren<TruckAmountIndicator>(true);
            amountIndicator = indicators.Length > 0 ? indicators[0] : null;
            jets = GetComponentsInChildren<ParticleSystem>(true);
        }

        ResetTruck();
    }

    public void InitUI(WaterUI uiPrefab, Canvas mainCanvas)
    {
        truck.TruckUI = truck.TruckUI.Remake(uiPrefab, mainCanvas, truck.WaterHolder.Max, transform.position);
        if (truck.TruckUI != null)
        {
            truck.TruckUI.gameObject.SetActive(modelVisible);
        }
        RefreshUI();
    }

    private void LateUpdate()
    {
        // Keeps the UI over the truck while the camera pans and zooms.
        UpdateUIPosition();
    }

    private void OnDestroy()
    {
        if (truck == null)
        {
            return;
        }
        truck.ResetDel -= ResetTruck;
        if (truck.TruckUI != null)
        {
            Destroy(truck.TruckUI.gameObject);
        }
    }

    /// <summary>
    /// Runs on Truck.ResetState, after every stop, reset and silent run: back on the start tile,
    /// empty, out of any tunnel, with the capacity lights on.
    /// </summary>
    private void ResetTruck()
    {
        StopAllCoroutines();

        inTunnel = false;
        tunnelOffset = 0;
        SetModelVisible(true);
        jets.SetPlaying(false);
        // The launch after a clear hides the UI on its own.
        if (truck.TruckUI != null)
        {
            truck.TruckUI.gameObject.SetActive(true);
        }

        shownAmount = truck.WaterHolder.Amount;
        shownType = truck.WaterHolder.WaterType;
        shownBoiled = truck.WaterHolder.IsBoiled;

        // The start tile is read directly: the editor moves it when the map is resized, while the
        // model keeps its first start position.
        if (startTile != null)
        {
            transform.position = startTile.transform.position + Vector3.up * groundHeight;
            atTileCenter = true;
        }
        else
        {
            SetPositionOnTilePos(truck.Pos);
        }
        Face(truck.PrevDir);

        RefreshCargo();
        if (amountIndicator != null && amountIndicator.Indicators != null && amountIndicator.Indicators.Count > 0)
        {
            amountIndicator.EnableIndicatorToValue(truck.WaterHolder.Max);
        }
        RefreshUI();
        UpdateUIPosition();
    }

    #region Move

    /// <summary>
    /// Drives half a tile toward dir in one move time. Standing on a tile centre, as after the
    /// start, a jump or a tunnel, the truck first makes up the half tile it lags behind, so that
    /// move covers a whole tile in twice the time.
    /// </summary>
    public IEnumerator TruckMoveHalf(RoadDirection dir)
    {
        if (dir == RoadDirection.None)
        {
            yield break;
        }
        Face(dir);

        float halfTile = GlobalVariables.TileSize / 2f;
        float distance = atTileCenter ? GlobalVariables.TileSize : halfTile;
        float moveTime = GlobalVariables.TruckMoveTime * distance / halfTile;
        atTileCenter = false;

        // In a tunnel the truck sinks by tunnelDepth per tile, and rises the same way coming out.
        float sink = tunnelDepth * distance / GlobalVariables.TileSize;
        float fromOffset = tunnelOffset;
        float toOffset = inTunnel ? Mathf.Max(fromOffset - sink, -tunnelDepth) : Mathf.Min(fromOffset + sink, 0);
        if (!inTunnel)
        {
            SetModelVisible(true);
        }

        Vector2Int step = dir.ToVector2Int();
        Vector3 from = transform.position;
        Vector3 to = from + new Vector3(step.x, 0, step.y) * distance + Vector3.up * (toOffset - fromOffset);

        float timer = 0;
        while (timer < moveTime)
        {
            timer += Time.deltaTime;
            float t = Mathf.Min(timer / moveTime, 1f);
            transform.position = Vector3.Lerp(from, to, t);
            tunnelOffset = Mathf.Lerp(fromOffset, toOffset, t);
            UpdateUIPosition();
            yield return null;
        }
        transform.position = to;
        tunnelOffset = toOffset;

        if (inTunnel && tunnelOffset <= -tunnelDepth)
        {
            SetModelVisible(false);
        }
        UpdateUIPosition();
    }

    /// <summary>
    /// Puts the truck on the centre of the tile at pos, keeping its tunnel depth (teleport, end of
    /// a jump).
    /// </summary>
    public void SetPositionOnTilePos(Vector2Int pos)
    {
        transform.position = GetTileCenter(pos) + Vector3.up * (groundHeight + tunnelOffset);
        atTileCenter = true;
        UpdateUIPosition();
    }

    public void UpdateUIPosition()
    {
        if (truck == null || truck.TruckUI == null)
        {
            return;
        }
        truck.TruckUI.FollowWorldPos(transform.position);
    }

    /// <summary>
    /// Comes before the drive into a tunnel: the following moves sink the truck out of sight.
    /// </summary>
    public void TruckInTunnel()
    {
        inTunnel = true;
    }

    /// <summary>
    /// Comes before the jump to the other end: the truck stays hidden there until its next move
    /// lifts it out.
    /// </summary>
    public void TruckOutTunnel()
    {
        inTunnel = false;
    }

    private Vector3 GetTileCenter(Vector2Int pos)
    {
        if (startTile != null && startTile.Pos == pos)
        {
            return startTile.transform.position;
        }
        var player = GamePlayer.Instance;
        if (player != null && player.tileMap != null && player.tileMap.TileExistsAt(pos))
        {
            return player.tileMap.GetTilePosAt(pos);
        }
        return MapGenerator.CalculateTileWorldPos(pos, truck.mapWidth, truck.mapHeight);
    }

    /// <summary>
    /// The model's unrotated facing is Down, so the road angle of a direction turns it that way.
    /// </summary>
    private void Face(RoadDirection dir)
    {
        if (dir == RoadDirection.None)
        {
            return;
        }
        transform.rotation = Quaternion.Euler(0, dir.GetDirAngle(), 0);
    }

    #endregion

    #region Water

    /// <summary>
    /// Takes as long as the boiler's own animation, then shows the water as boiled.
    /// </summary>
    public IEnumerator BoilWater()
    {
        yield return new WaitForSeconds(ResourceAnimator.MaxTime * 2);
        shownBoiled = true;
        RefreshUI();
    }

    /// <summary>
    /// amount and type are the truck's load after the pick-up. The source flies its cargo over in
    /// its own PlayAnimation; the new units then come up on the truck, in the source's colour
    /// first when they mix with what was already loaded.
    /// </summary>
    public IEnumerator PlayReceiveAnim(int amount, WaterType type, ActionInfo sourceInfo, WaterSourceBehaviour sourceB)
    {
        int before = shownAmount;
        WaterType beforeType = shownType;

        if (sourceB != null)
        {
            yield return new WaitForSeconds(ResourceAnimator.MaxTime);
        }
        AudioManager.Instance.PlayTruckReceive();

        // Source water is never boiled, so any new unit makes the load unboiled.
        if (amount > before)
        {
            shownBoiled = false;
        }
        shownAmount = amount;
        RefreshCargo();

        bool mixed = before > 0 && (type != beforeType || type != sourceInfo.WaterType);
        if (!mixed)
        {
            shownType = type;
            RefreshUI();
            yield break;
        }

        shownType = sourceInfo.WaterType;
        RefreshUI();
        yield return new WaitForSeconds(ResourceAnimator.MaxTime / 2f);

        AudioManager.Instance.PlayTruckMix();
        for (int i = 0; i < Mathf.Min(shownAmount, cargo.Count); i++)
        {
            if (cargo[i].gameObject.activeSelf)
            {
                cargo[i].SetMix();
            }
        }
        shownType = type;
        RefreshUI();
        yield return new WaitForSeconds(ResourceAnimator.MaxTime / 2f);
    }

    /// <summary>
    /// amount and type are the truck's load after the delivery. The cargo of the units given flies
    /// to the destination, top unit first, and goes back to its place on the truck hidden.
    /// </summary>
    public IEnumerator PlayGiveAnim(int amount, WaterType type, ActionInfo destInfo, WaterDestinationBehaviour destB)
    {
        int before = shownAmount;
        var given = new List<ResourceAnimator>();
        var flights = new List<Coroutine>();

        if (destB != null)
        {
            for (int i = Mathf.Min(before, cargo.Count) - 1; i >= amount; i--)
            {
                if (!cargo[i].gameObject.activeSelf)
                {
                    continue;
                }
                cargo[i].SetGive();
                given.Add(cargo[i]);
                // Each flight plays the give sound itself (ResourceAnimator.TransitRootToDest).
                flights.Add(StartCoroutine(cargo[i].BeginTransitRootToDest(destB.transform)));
            }
        }

        if (flights.Count == 0)
        {
            AudioManager.Instance.PlayTruckGive();
            yield return new WaitForSeconds(ResourceAnimator.MaxTime);
        }
        foreach (var flight in flights)
        {
            yield return flight;
        }

        foreach (var unit in given)
        {
            unit.ResetUnpacked();
            unit.gameObject.SetActive(false);
        }

        shownAmount = amount;
        shownType = type;
        // An emptied truck loses the boil with its water (WaterStateHolder.SubWater).
        if (amount == 0)
        {
            shownBoiled = false;
        }
        RefreshCargo();
        RefreshUI();
    }

    /// <summary>
    /// Shows one packed cargo model per unit carried and hides the rest.
    /// </summary>
    private void RefreshCargo()
    {
        for (int i = 0; i < cargo.Count; i++)
        {
            var unit = cargo[i];
            bool loaded = i < shownAmount;
            if (loaded && !unit.gameObject.activeSelf)
            {
                unit.gameObject.SetActive(true);
                unit.ResetPakced();
            }
            else if (!loaded && unit.gameObject.activeSelf)
            {
                // Also brings back a model a stopped run left on its way.
                unit.ResetUnpacked();
                unit.gameObject.SetActive(false);
            }
        }
    }

    private void RefreshUI()
    {
        if (truck == null || truck.TruckUI == null)
        {
            return;
        }
        truck.TruckUI.ShowAmount(shownAmount, shownType);
        if (truck.TruckUI.WaterIcon != null)
        {
            truck.TruckUI.WaterIcon.SetActive(shownBoiled);
        }
    }

    #endregion

    #region Stage

    /// <summary>
    /// Stage entry: the truck comes down onto the start tile with its jets firing, slowing as it
    /// lands.
    /// </summary>
    public IEnumerator LandingTruck()
    {
        Vector3 ground = transform.position;
        if (startTile != null)
        {
            ground = startTile.transform.position + Vector3.up * groundHeight;
        }
        Vector3 sky = ground + Vector3.up * landingHeight;

        AudioManager.Instance.PlayRobotLanding();
        jets.SetPlaying(true);

        float timer = 0;
        while (timer < landingTime)
        {
            timer += Time.deltaTime;
            // Ease-out: sin(t * pi / 2) moves fast at first and settles at t = 1.
            float eased = Mathf.Sin(Mathf.Min(timer / landingTime, 1f) * Mathf.PI / 2);
            transform.position = Vector3.Lerp(sky, ground, eased);
            UpdateUIPosition();
            yield return null;
        }
        transform.position = ground;
        atTileCenter = true;
        jets.SetPlaying(false);
        UpdateUIPosition();
    }

    /// <summary>
    /// After a clear: the truck hides its UI and takes off, speeding up each frame until it is
    /// launchHeight above where it stood.
    /// </summary>
    public IEnumerator LaunchTruck()
    {
        if (truck.TruckUI != null)
        {
            truck.TruckUI.gameObject.SetActive(false);
        }
        AudioManager.Instance.PlayRobotLaunch();
        jets.SetPlaying(true);

        float top = transform.position.y + launchHeight;
        float speed = 0;
        while (transform.position.y < top)
        {
            speed += Time.deltaTime * 9.8f;
            // The step is capped at the remaining height so the truck stops exactly at the top.
            float move = Mathf.Min(speed, top - transform.position.y);
            transform.position += Vector3.up * move;
            yield return null;
        }
        jets.SetPlaying(false);
    }

    /// <summary>
    /// The eyes blink red until the next reset stops them, and the truck shakes its head once.
    /// </summary>
    public IEnumerator FailAnim()
    {
        if (amountIndicator != null && amountIndicator.Indicators != null && amountIndicator.Indicators.Count > 0)
        {
            StartCoroutine(amountIndicator.BlinkEye());
        }

        Quaternion rest = transform.rotation;
        float timer = 0;
        while (timer < failShakeTime)
        {
            timer += Time.deltaTime;
            // Up to 10 degrees each way, fading out over the shake.
            float angle = Mathf.Sin(timer * 40f) * 10f * (1f - Mathf.Min(timer / failShakeTime, 1f));
            transform.rotation = rest;
            transform.Rotate(Vector3.up, angle);
            yield return null;
        }
        transform.rotation = rest;
    }

    #endregion

    /// <summary>
    /// Shows or hides the truck's direct children and its UI, as TileObjectBehaviour.HideBehaviour
    /// does; the cargo then follows the load again.
    /// </summary>
    private void SetModelVisible(bool flag)
    {
        if (modelVisible == flag)
        {
            return;
        }
        modelVisible = flag;
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(flag);
        }
        if (flag)
        {
            // Children turned back on include the cargo of units no longer carried.
            foreach (var unit in cargo)
            {
                unit.gameObject.SetActive(false);
            }
            RefreshCargo();
        }
        if (truck != null && truck.TruckUI != null)
        {
            truck.TruckUI.gameObject.SetActive(flag);
        }
    }
}
