/*
 * Forwards left clicks on a tile to MapEditorManager and removes that tile position's objects on
 * right click while hovered.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditorTileScript : MonoBehaviour
{
    /// <summary>
    /// Set by mouse enter and exit so only the hovered tile reacts to right click.
    /// </summary>
    bool enter = false;
    private void OnMouseDown()
    {
        //타일 클릭을 인식하여 에디터 매니저에게 전달
        TileScript tile = GetComponent<TileScript>();

        MapEditorManager.Instance.ClickTile(tile);


    }
    private void OnMouseEnter()
    {
        enter = true;
    }
    private void OnMouseExit()
    {
        enter = false;
    }

    private void Update()
    {
        //우클릭 시 타일을 제거
        if (Input.GetMouseButtonDown(1) && enter)
        {
            TileScript tile = GetComponent<TileScript>();
            MapEditorManager.Instance.RemovePositionObjects(tile.Pos);
        }
    }
}
