/// <summary>
/// Lists animation kinds, with Pack as the zero default.
/// </summary>
public enum ObjectAnimationType
{
	Pack,
	Unpack,
	TruckPickup,
	TruckGive,
        ResPickup,
		Build,
		WillTake,
		WillNotTake
}
