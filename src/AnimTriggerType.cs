/// <summary>
/// Pairs an animation kind with a trigger name string as one value.
/// </summary>
public struct AnimTriggerType
{
    public ObjectAnimationType type;
    public string trigger;
}
