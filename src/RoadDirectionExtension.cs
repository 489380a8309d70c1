/*
 * Direction helpers for the road grid. A RoadType is chosen from a pair of sides, from and to.
 * Directions convert to grid offsets, rotation angles, and their opposite or right-hand turn. Grid
 * positions are tested for adjacency, bounds and the direction between them. IsInTiles reads the
 * board size from GlobalVariables, so it only makes sense once GameWidth and GameHeight are set.
 */
using UnityEngine;

public static class RoadDirectionExtension
{
    public static RoadType GetRoadTypeWith(this RoadDirection from, RoadDirection to)
    {
        // The checks run straight, left, right, then end. Among the five directions used here,
        // only None paired with None fits none of them and gives None.
        if (from.IsStraight(to))
            return RoadType.Straight;
        // Taking from as the side entered, Up to Right is a left turn: heading down the grid, the
        // right side is on the traveller's left.
        if (from.IsLeft(to))
            return RoadType.TurnLeft;
        if (from.IsRight(to))
            return RoadType.TurnRight;
        if (from.IsEnd(to))
            return RoadType.End;
        return RoadType.None;
    }

    static bool IsEnd(this RoadDirection from, RoadDirection to)
    {
        // End covers a dead end, where one side is None, and a U-turn, where both sides match.
        bool empty = from == RoadDirection.None && to != RoadDirection.None;
        bool fill = from != RoadDirection.None && to == RoadDirection.None;
        bool same = from == to && from != RoadDirection.None;
        return empty || fill || same;
    }

    static bool IsStraight(this RoadDirection from, RoadDirection to) => 
        from == RoadDirection.Up && to == RoadDirection.Down ||
        from == RoadDirection.Down && to == RoadDirection.Up ||
        from == RoadDirection.Left && to == RoadDirection.Right ||
        from == RoadDirection.Right && to == RoadDirection.Left;

    static bool IsRight(this RoadDirection from, RoadDirection to) => 
        from == RoadDirection.Up && to == RoadDirection.Left ||
        from == RoadDirection.Down && to == RoadDirection.Right ||
        from == RoadDirection.Left && to == RoadDirection.Down ||
        from == RoadDirection.Right && to == RoadDirection.Up;

    static bool IsLeft(this RoadDirection from, RoadDirection to) => 
        from == RoadDirection.Up && to == RoadDirection.Right ||
        from == RoadDirection.Down && to == RoadDirection.Left ||
        from == RoadDirection.Left && to == RoadDirection.Up ||
        from == RoadDirection.Right && to == RoadDirection.Down;

    public static RoadDirection Opposite(this RoadDirection from)
    {
        switch (from)
        {
            case RoadDirection.Down:
                return RoadDirection.Up;

            case RoadDirection.Up:
                return RoadDirection.Down;

            case RoadDirection.Left:
                return RoadDirection.Right;

            case RoadDirection.Right:
                return RoadDirection.Left;

            default:
                return RoadDirection.None;
        }
    }

    /// <summary>
    /// Gives the side of pos on which the neighbour lies; diagonal or equal positions give None.
    /// For (2,2) and (5,2) it gives Right.
    /// </summary>
    public static RoadDirection GetDirectionPosTo(this Vector2Int pos, Vector2Int neighbour)
    {
        Vector2Int delta = neighbour - pos;
        if (delta.x != 0 && delta.y != 0)
        {
            return RoadDirection.None;
        }

        // With diagonals ruled out, only one axis can be nonzero, so the check order doesn't
        // matter, and any distance along that axis counts.
        if (delta.x > 0)
        {
            return RoadDirection.Right;
        }
        if (delta.y > 0)
        {
            return RoadDirection.Up;
        }
        if (delta.x < 0)
        {
            return RoadDirection.Left;
        }
        if (delta.y < 0)
        {
            return RoadDirection.Down;
        }

        return RoadDirection.None;
    }

    public static Vector2Int ToVector2Int(this RoadDirection dir)
    {
        switch (dir)
        {
            case RoadDirection.Down:
                return Vector2Int.down;
            case RoadDirection.Up:
                return Vector2Int.up;
            case RoadDirection.Left:
                return Vector2Int.left;
            case RoadDirection.Right:
                return Vector2Int.right;
            default:
                return Vector2Int.zero;
        }
    }

    public static float GetDirAngle(this RoadDirection dir)
    {
        switch (dir)
        {
            // Angles rise 90 degrees per clockwise quarter turn starting from Down; anything else
            // gives 45.
            case RoadDirection.Down:
                return 0f;
            case RoadDirection.Left:
                return 90f;
            case RoadDirection.Up:
                return 180f;
            case RoadDirection.Right:
                return 270f;

            default:
                return 45f;
        }
    }

    public static RoadDirection GetRight(this RoadDirection from)
    {
        // A clockwise quarter turn: Up gives Right, Right gives Down.
        switch (from)
        {
            case RoadDirection.Up:
                return RoadDirection.Right;
            case RoadDirection.Down:
                return RoadDirection.Left;
            case RoadDirection.Left:
                return RoadDirection.Up;
            case RoadDirection.Right:
                return RoadDirection.Down;
            default:
                return RoadDirection.None;
        }
    }

    public static bool IsAdjoin(this Vector2Int pos, Vector2Int dest)
    {
        // Only the four orthogonal unit steps have length exactly 1; a diagonal step is about
        // 1.41, and the same cell gives 0.
        if ((pos - dest).magnitude == 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Bounds are zero-based and exclusive at GameWidth and GameHeight: on a 10-wide board, x runs
    /// from 0 to 9.
    /// </summary>
    public static bool IsInTiles(this Vector2Int pos) => pos.x >= 0 && pos.y >= 0 && pos.x < GlobalVariables.GameWidth && pos.y < GlobalVariables.GameHeight;
}
