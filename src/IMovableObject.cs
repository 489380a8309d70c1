/*
 * Contract for grid objects that can be checked, moved to a cell and reset.
 */
using UnityEngine;


public interface IMovableObject
{
	void ResetPos();
	bool IsMoveable(Vector2Int destPos);
	void MoveTo(Vector2Int pos);
	Vector2Int GetOriginalPosition();
}
