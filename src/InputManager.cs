/*
 * Holds the input flags that other components read through Instance, and forwards a mouse-up to
 * the TileInputManager on the same object.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{
    public static InputManager Instance { get; private set; }

    [HideInInspector] public bool touchEnable = true;
    public bool zoomEnabled = true;
    [HideInInspector] public bool nowDragging = false;
    [HideInInspector] public bool nowPanning = false;

    void Awake()
    {
        nowDragging = false;
        nowPanning = false;
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }
    
    public void MouseUp()
    {
        // A TileInputManager must sit on this GameObject; it receives null as the tile.
        GetComponent<TileInputManager>().MouseUpTile(null);
    }
}
