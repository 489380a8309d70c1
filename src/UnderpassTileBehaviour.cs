using UnityEngine;

/// <summary>
/// Tunnel visual: the mouth faces the open side, and after each silent run an indicator tells
/// whether the truck goes in here or comes out here.
/// </summary>
public class UnderpassTileBehaviour : TileObjectBehaviour
{
    /// <summary>
    /// Unknown after a reset; Dest is the entrance the truck drives into, Source the exit it comes
    /// out of.
    /// </summary>
    public enum UsageType
    {
        Unknown,
        Dest,
        Source
    }

    /// <summary>
    /// The tunnel model covers the tile's own overlay, so the clear's flip scales this one. Without
    /// one set, the model itself is used.
    /// </summary>
    public Transform flipOverlay;

    [SerializeField] private GameObject entranceIndicator;
    [SerializeField] private GameObject exitIndicator;

    public override void Init(TileObject tile)
    {
        if (flipOverlay == null)
        {
            flipOverlay = transform;
        }

        base.Init(tile);
    }

    protected override void UpdateInfo(TileObjectInfo info)
    {
        RotateModel((RoadDirection)info.GetParam("dirFrom"));
        UpdateIndicator(UsageType.Unknown);
    }

    /// <summary>
    /// Left is the model's unrotated facing, as for the other gimmick models (TrampolineBehaviour):
    /// a quarter turn less than the road angle, which starts at Down.
    /// </summary>
    private void RotateModel(RoadDirection dir)
    {
        transform.localRotation = dir == RoadDirection.None ? Quaternion.identity : Quaternion.Euler(0, dir.GetDirAngle() - 90f, 0);
    }

    /// <summary>
    /// Set after the silent run from the model's usageType; a later model reset leaves it, so it
    /// stays until the next run.
    /// </summary>
    public void UpdateIndicator(UsageType type)
    {
        if (entranceIndicator != null)
        {
            entranceIndicator.SetActive(type == UsageType.Dest);
        }
        if (exitIndicator != null)
        {
            exitIndicator.SetActive(type == UsageType.Source);
        }
    }

    public override void ResetTileObjectLogic()
    {
    }

    public override void ResetTileObjectAnim()
    {
    }
}
