using System.Collections;
using UnityEngine;

/// <summary>
/// Boiler visual: plays its animation and steam while a truck boils its water. It holds no water,
/// so there is no UI and nothing to restore on a model reset.
/// </summary>
public class WaterBoilerBehaviour : TileObjectBehaviour
{
    private Animation boilAnimation;
    private ParticleSystem[] steam;

    public override void Init(TileObject tile)
    {
        boilAnimation = GetComponentInChildren<Animation>();
        steam = GetComponentsInChildren<ParticleSystem>(true);

        base.Init(tile);
    }

    protected override void UpdateInfo(TileObjectInfo info)
    {
    }

    public override void ResetTileObjectLogic()
    {
    }

    public override void ResetTileObjectAnim()
    {
        if (boilAnimation != null)
        {
            boilAnimation.Stop();
        }
        steam.SetPlaying(false);
    }

    /// <summary>
    /// Lasts as long as the truck's BoilWater, which sets the length of the step.
    /// </summary>
    public override IEnumerator PlayAnimation(int amount, WaterType waterType, TruckBehaviour truckB)
    {
        if (boilAnimation != null)
        {
            boilAnimation.Play();
        }
        steam.SetPlaying(true);
        yield return new WaitForSeconds(ResourceAnimator.MaxTime * 2);
        steam.SetPlaying(false);
    }
}
