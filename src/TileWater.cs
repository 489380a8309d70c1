/// <summary>
/// A water cell that still takes clicks but turns off road making when it starts.
/// </summary>
public class TileWater : TileScript
{
    protected override void InnerStart()
    {
        canMakeRoad = false;
    }
}
