using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Road drawing by dragging over the tiles; sits beside InputManager and gets the tiles' mouse
/// messages (TileScript). Each step of a drag from one tile to the next draws a road link between
/// them; moving back onto the tile the drag just came from removes that link again. Without a
/// GamePlayer, as in the map editor, it does nothing.
/// </summary>
public class TileInputManager : MonoBehaviour
{
    /// <summary>
    /// The latest Awake sets the instance, and it is cleared on destroy.
    /// </summary>
    public static TileInputManager Instance { get; private set; }

    /// <summary>
    /// 이번 드래그로 이어진 타일들, 순서대로. A refused step starts a new chain, so moving back never
    /// removes a link this drag did not cross.
    /// </summary>
    private List<TileScript> dragPath = new List<TileScript>();
    private bool roadRemoved;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Drawing needs a running stage with touch allowed; touchEnable is off while the stage loads,
    /// and the tile layer is masked out during a run.
    /// </summary>
    private bool CanDraw => GamePlayer.Instance != null
                            && InputManager.Instance != null
                            && InputManager.Instance.touchEnable;

    private TileScript LastTile => dragPath.Count > 0 ? dragPath[dragPath.Count - 1] : null;

    public void MouseDownTile(TileScript tile)
    {
        EndDrag();
        if (!CanDraw || tile == null)
        {
            return;
        }

        dragPath.Add(tile);
        // Keeps CameraInputManager from panning while the road is drawn.
        InputManager.Instance.nowDragging = true;
    }

    public void MouseEnterTile(TileScript tile)
    {
        TileScript last = LastTile;
        if (last == null || tile == null || tile == last)
        {
            return;
        }
        if (!CanDraw)
        {
            EndDrag();
            return;
        }

        var player = GamePlayer.Instance;

        // 방금 지나온 타일로 돌아오면 마지막 연결을 지운다
        if (dragPath.Count >= 2 && dragPath[dragPath.Count - 2] == tile)
        {
            var curr = player.GetMovableTileOnPos(last.Pos);
            var prev = player.GetMovableTileOnPos(tile.Pos);
            // Hint roads refuse to be cut; the drag still steps back.
            if (curr != null && prev != null && player.DisconnectRoadWithoutSave(curr, prev))
            {
                AudioManager.Instance.PlayDrawRoad();
                roadRemoved = true;
            }
            dragPath.RemoveAt(dragPath.Count - 1);
            return;
        }

        // TileMap.DrawRoad refuses tiles that are not next to each other, water, obstacles and
        // links the objects do not take.
        if (player.DrawRoadWithSave(tile.Pos, last.Pos))
        {
            AudioManager.Instance.PlayDrawRoad();
        }
        else
        {
            dragPath.Clear();
        }
        dragPath.Add(tile);
    }

    /// <summary>
    /// tile is null when InputManager.MouseUp ends the drag.
    /// </summary>
    public void MouseUpTile(TileScript tile)
    {
        EndDrag();
    }

    private void EndDrag()
    {
        // Drawing saves at once; a removal is saved when the drag ends.
        if (roadRemoved && GamePlayer.Instance != null)
        {
            GamePlayer.Instance.SaveCurrentPathToUser();
        }
        if (dragPath.Count > 0 && InputManager.Instance != null)
        {
            InputManager.Instance.nowDragging = false;
        }
        dragPath.Clear();
        roadRemoved = false;
    }
}
