/*
 * Contract that gives the next and previous grid cells, and whether the road can continue, for a
 * given entry direction.
 */
using UnityEngine;

public interface IDrawTeleport
{
	Vector2Int GetNextObjPosition();
	Vector2Int GetNextDestPosition(RoadDirection from);
	Vector2Int GetPrevPosition(RoadDirection from);
	bool IsNextConnectable(RoadDirection from);
}
