/// <summary>
/// Lists the kinds of object a grid tile can hold, with None first as the zero default.
/// </summary>
public enum TileObjectType
{
    None,
    WaterSource,
    WaterDestination,
    WaterTank,
	UnderpassTile,
	SwitchTile,
	Road,
	HarryPotterCurve,
	IceRoad,
	MoveRoadTile,
	Trampoline,
	Boiler,
	TrampolineLanding,
	Obstacle
}
