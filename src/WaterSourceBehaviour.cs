using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a water source: one cargo model per unit on its platforms and a WaterUI with the amount
/// and colour it holds. After each silent run the units the truck will take are shown packed;
/// during play the taken cargo flies onto the truck.
/// </summary>
public class WaterSourceBehaviour : TileObjectBehaviour
{
    /// <summary>
    /// Platform animators that FlipOverlay.FlipResource triggers one after another on a clear.
    /// </summary>
    public Animator[] platformClips = new Animator[0];

    protected WaterUI waterUI;

    /// <summary>
    /// Cargo models in the order the units are counted; the highest ones leave first.
    /// </summary>
    private List<ResourceAnimator> resources = new List<ResourceAnimator>();

    /// <summary>
    /// Units the source shows as still held.
    /// </summary>
    private int shownAmount;

    /// <summary>
    /// Units from this index up will be taken, as the last silent run found.
    /// </summary>
    private int packedFrom = int.MaxValue;

    private WaterSource Source => TileObject as WaterSource;

    public override void Init(TileObject tile)
    {
        // Found before base.Init, which calls UpdateInfo.
        resources = new List<ResourceAnimator>(GetComponentsInChildren<ResourceAnimator>(true));

        base.Init(tile);
    }

    protected override void UpdateInfo(TileObjectInfo info)
    {
        packedFrom = int.MaxValue;
        ResetTileObjectLogic();
        ResetTileObjectAnim();
    }

    /// <summary>
    /// Runs on every reset of the model, also right after the silent run, so it leaves the packed
    /// cargo as ResourcePacking set it.
    /// </summary>
    public override void ResetTileObjectLogic()
    {
        if (Source == null)
        {
            return;
        }
        shownAmount = Source.Amount;
        RefreshUI();
    }

    /// <summary>
    /// Puts every cargo model back on its platform, packed or not as the last preview said.
    /// </summary>
    public override void ResetTileObjectAnim()
    {
        StopAllCoroutines();
        if (Source == null)
        {
            return;
        }
        shownAmount = Source.Amount;

        for (int i = 0; i < resources.Count; i++)
        {
            var res = resources[i];
            if (!res.gameObject.activeSelf)
            {
                continue;
            }
            if (i >= shownAmount)
            {
                res.Hide();
            }
            else if (i >= packedFrom)
            {
                res.ResetPakced();
            }
            else
            {
                res.ResetUnpacked();
            }
        }
        RefreshUI();
    }

    /// <summary>
    /// Preview after the silent run: amount is what the source keeps, so the units above it are
    /// packed for the truck.
    /// </summary>
    public void ResourcePacking(int amount)
    {
        packedFrom = amount;
        for (int i = 0; i < Mathf.Min(shownAmount, resources.Count); i++)
        {
            if (resources[i].gameObject.activeSelf)
            {
                resources[i].SetPack(i >= amount);
            }
        }
    }

    /// <summary>
    /// amount is what the source keeps after the pick-up. The top cargo models fly to the truck.
    /// A model whose unit is still held afterwards, as on an oasis with more units than models,
    /// grows back in its place; the others stay hidden.
    /// </summary>
    public override IEnumerator PlayAnimation(int amount, WaterType waterType, TruckBehaviour truckB)
    {
        int visibleBefore = Mathf.Min(shownAmount, resources.Count);
        int visibleAfter = Mathf.Min(amount, resources.Count);
        int taken = Mathf.Min(shownAmount - amount, visibleBefore);

        var flown = new List<int>();
        var flights = new List<Coroutine>();
        if (truckB != null)
        {
            for (int i = visibleBefore - 1; i >= visibleBefore - taken; i--)
            {
                var res = resources[i];
                if (!res.gameObject.activeSelf)
                {
                    continue;
                }
                res.SetPick();
                flown.Add(i);
                flights.Add(StartCoroutine(res.BeginTransitRootToDest(truckB.transform)));
            }
        }

        shownAmount = amount;
        RefreshUI();

        foreach (var flight in flights)
        {
            yield return flight;
        }

        foreach (int i in flown)
        {
            if (i < visibleAfter)
            {
                resources[i].ResetUnpacked();
            }
            else
            {
                resources[i].Hide();
            }
        }
    }

    public override void initUI(WaterUI uiPrefab, Canvas mainCanvas)
    {
        waterUI = waterUI.Remake(Source == null ? null : uiPrefab, mainCanvas, Source == null ? 0 : Source.Max, transform.position);
        RefreshUI();
    }

    private void RefreshUI()
    {
        if (waterUI == null || Source == null)
        {
            return;
        }
        waterUI.ShowAmount(shownAmount, Source.WaterType);
    }

    private void LateUpdate()
    {
        if (waterUI != null)
        {
            waterUI.FollowWorldPos(transform.position);
        }
    }

    private void OnDestroy()
    {
        if (waterUI != null)
        {
            Destroy(waterUI.gameObject);
        }
    }
}
