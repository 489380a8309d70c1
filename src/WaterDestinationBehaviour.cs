using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a destination building: a WaterUI with the units it needs, the units it holds and, after
/// each silent run, the units the run will bring; the building goes up once it is full, and a
/// failed run makes the UI of an unfilled one blink.
/// </summary>
public class WaterDestinationBehaviour : TileObjectBehaviour
{
    /// <summary>
    /// One blink direction of the fail highlight, in unscaled time like the truck's eyes.
    /// </summary>
    private const float blinkTime = 0.4f;

    protected WaterUI waterUI;
    private ResourceObjectAnimator buildAnimator;

    private int shownAmount;
    private int willArrive;
    private bool completed;

    private WaterDestination Destination => TileObject as WaterDestination;

    public override void Init(TileObject tile)
    {
        buildAnimator = GetComponentInChildren<ResourceObjectAnimator>();

        base.Init(tile);
    }

    protected override void UpdateInfo(TileObjectInfo info)
    {
        if (Destination == null)
        {
            return;
        }
        willArrive = Destination.Amount;
        ResetTileObjectLogic();
        ResetTileObjectAnim();
    }

    /// <summary>
    /// Runs on every reset of the model, also right after the silent run, so it leaves the
    /// preview ResourceWillArrive set.
    /// </summary>
    public override void ResetTileObjectLogic()
    {
        if (Destination == null)
        {
            return;
        }
        shownAmount = Destination.Amount;
        RefreshUI();
    }

    public override void ResetTileObjectAnim()
    {
        // Stops the fail highlight.
        StopAllCoroutines();
        if (waterUI != null && waterUI.Border != null)
        {
            waterUI.Border.SetActive(false);
        }
        OffCompleteAnim();
    }

    /// <summary>
    /// Preview after the silent run: amount is what the building will hold when the run ends.
    /// </summary>
    public void ResourceWillArrive(int amount)
    {
        willArrive = amount;
        if (waterUI != null && Destination != null)
        {
            waterUI.ShowSlots(willArrive, Destination.WaterType);
        }
    }

    /// <summary>
    /// amount is what the building holds after the delivery. It waits for the truck's cargo to
    /// land (TruckBehaviour.PlayGiveAnim), then takes the water in.
    /// </summary>
    public override IEnumerator PlayAnimation(int amount, WaterType waterType, TruckBehaviour truckB)
    {
        yield return new WaitForSeconds(ResourceAnimator.MaxTime);

        shownAmount = amount;
        if (buildAnimator != null && buildAnimator.animator != null)
        {
            buildAnimator.TriggerLoadAnim();
        }
        RefreshUI();

        if (Destination != null && shownAmount >= Destination.Require)
        {
            OnCompleteAnim();
        }
    }

    /// <summary>
    /// The building goes up with the sound of its colour; purple water is drawn green.
    /// </summary>
    public override void OnCompleteAnim()
    {
        if (completed)
        {
            return;
        }
        completed = true;

        if (buildAnimator != null && buildAnimator.animator != null)
        {
            buildAnimator.TriggerBuildAnim();
        }

        switch (Destination != null ? Destination.WaterType : WaterType.Pure)
        {
            case WaterType.Purple:
                AudioManager.Instance.PlayGreenBuilding();
                break;
            case WaterType.Yellow:
                AudioManager.Instance.PlayYellowBuilding();
                break;
            case WaterType.Red:
                AudioManager.Instance.PlayRedBuilding();
                break;
            default:
                AudioManager.Instance.PlayWhiteBuilding();
                break;
        }
    }

    public override void OffCompleteAnim()
    {
        completed = false;
        if (buildAnimator != null && buildAnimator.animator != null)
        {
            buildAnimator.TriggerResetAnim();
        }
    }

    /// <summary>
    /// Blinks the UI's border red until the next reset stops it.
    /// </summary>
    public void StartFailHighlight()
    {
        StopAllCoroutines();
        StartCoroutine(FailHighlightRoutine());
    }

    private IEnumerator FailHighlightRoutine()
    {
        if (waterUI == null || waterUI.Border == null)
        {
            yield break;
        }

        var image = waterUI.Border.GetComponent<Image>();
        if (image != null)
        {
            image.color = Color.red;
        }

        bool toggle = true;
        float timer = 0.0f;
        while (true)
        {
            waterUI.Border.SetActive(toggle);
            timer += Time.unscaledDeltaTime;
            if (timer > blinkTime)
            {
                timer = 0.0f;
                toggle = !toggle;
            }
            yield return null;
        }
    }

    public override void initUI(WaterUI uiPrefab, Canvas mainCanvas)
    {
        waterUI = waterUI.Remake(Destination == null ? null : uiPrefab, mainCanvas, Destination == null ? 0 : Destination.Require, transform.position);
        RefreshUI();
    }

    /// <summary>
    /// The water icon marks a building that wants boiled water.
    /// </summary>
    private void RefreshUI()
    {
        if (waterUI == null || Destination == null)
        {
            return;
        }
        waterUI.ShowAmount(shownAmount, Destination.WaterType);
        waterUI.ShowSlots(willArrive, Destination.WaterType);
        if (waterUI.WaterIcon != null)
        {
            waterUI.WaterIcon.SetActive(Destination.IsBoiled);
        }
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
