/// <summary>
/// Lists road piece shapes. None and Error come last, so Straight is the zero default.
/// </summary>
public enum RoadType
{
    Straight,
    TurnRight,
    TurnLeft,
    End,
    StartPoint,
    EndPoint,
    None,
    Error,
}
