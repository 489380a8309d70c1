/// <summary>
/// Lists truck states, with None as the zero default and EtcBfDestInteract placed last.
/// </summary>
public enum TruckState
{
    None,
    Idle,
    Move,
    GameEndCheck,
    PrevTruckTileInteract,
    TruckTileInteract,
    SourceInteract,
    DestInteract,
    EtcInteract,
    GameStop,
	EtcBfDestInteract,
}
