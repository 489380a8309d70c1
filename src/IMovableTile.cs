/*
 * Defines the four road directions plus None, and the contract a road tile follows to report its
 * type and cell, link to neighbouring tiles and choose the exit for a given entry direction.
 */
using UnityEngine;

public enum RoadDirection { Up, Down, Left, Right, None }

public interface IMovableTile
{
	RoadType GetRoadType();
	Vector2Int GetPos();

	bool TryConnect(IMovableTile tile);
	void Disconnect(IMovableTile tile);
	bool TryFixConnect(RoadDirection dir);

	bool IsDrawable();
	bool IsConnectable();
	bool IsConnectWith(Vector2Int pos);
	bool IsConnectWith(IMovableTile tile);
	bool IsDrawableDirection(RoadDirection dir);
	bool CanGoFrom(IMovableTile tile);

	RoadDirection GetNextDirectionComeFrom(RoadDirection from);
	Vector2Int GetNextPosComeFrom(RoadDirection from);
}
