/// <summary>
/// Lists kinds of tile interaction, with None as the zero default.
/// </summary>
public enum InteractType
{
	None,
	Source,
	EtcBfDest,
	Destination,
	Etc,
	UnderPass,
	OverTruck,
	PassTruck,
}
