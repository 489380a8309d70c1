/*
 * A MonoBehaviour for one map cell. It holds the ground and water models, per-direction fail and
 * success indicators, and the TileObject placed on it. Mouse down, up and enter are forwarded to
 * TileInputManager only while the tile is interactable and editor clicks are enabled. Setting
 * ObjectBehaviour decides whether the ground model shows and whether the cell still takes clicks.
 * Subclasses set interactableTile or canMakeRoad in InnerStart, which runs from Start after every
 * indicator is switched off.
 */
using System.Collections.Generic;
using TileObjects;
using UnityEngine;

public abstract class TileScript : MonoBehaviour
{
    public GameObject TileModelRoot;
    public GameObject WaterModelRoot;
    /// <summary>
    /// Indexed by (int)RoadDirection. The helpers below use the Down, Left, Right and Up slots, so
    /// both indicator lists need an entry for each.
    /// </summary>
    public List<GameObject> FailIndicator;
    public List<TileIndicator> SuccessIndicator;
    public Transform ModelOffset;
    public Transform[] flipOverlayList;
    public Transform flipOverlay;
    public Vector2Int Pos;
    public TileObject TileObject;

    public bool enableClickForEditor = true;

    [SerializeField]
    protected bool interactableTile = true;
    protected bool canMakeRoad = true;
    private TileObjectBehaviour objectBehaviour;
    BoxCollider collider;

    public Vector3 WorldPos => transform.position;

    public TileObjectBehaviour ObjectBehaviour {
        get
        {
            return objectBehaviour;
        }
        // Assigning null restores the plain tile, taking clicks again; an obstacle behaviour makes
        // the tile stop taking clicks.
        set
        {
            objectBehaviour = value;

            if(objectBehaviour == null)
            {
                interactableTile = true;
                ChangeTileEnable(true);
                return;
            }

            // A behaviour that replaces the tile hides the ground model.
            TileModelRoot.SetActive(!value.IsReplaceTile);

            // These checks read TileObject, so it must be assigned before the behaviour.
            // interactableTile is set back to true only when null is assigned.
            if(TileObject != null)
            {
                if (TileObject.ObjectType == TileObjectType.Obstacle)
                {
                    interactableTile = false;
                }
                if (objectBehaviour.IsRemoveTile)
                {
                    ChangeTileEnable(false);
                }
            }
        }
    }

    public bool CanMakeRoad => canMakeRoad;
    public bool InteractableTile => interactableTile;

    private void ChangeTileEnable(bool flag)
    {
        ChangeTileVisable(flag);
    }

    private void ChangeTileVisable(bool flag)
    {
        TileModelRoot.SetActive(flag);
        WaterModelRoot.SetActive(flag);
    }


    private void Awake()
    {
        collider = GetComponent<BoxCollider>();

        try
        {
            // Picks one flip overlay at random and rotates it by 0, 90 or 180 degrees, since the
            // integer Range excludes 3. Any exception, such as an empty or unassigned list, is
            // swallowed, and no overlay is shown.
            var r = Random.Range(0, flipOverlayList.Length);
            flipOverlay = flipOverlayList[r];
             flipOverlay.gameObject.SetActive(true);

            flipOverlay.Rotate(new Vector3(0, UnityEngine.Random.Range(0, 3)*90, 0));
        }
        catch
        {

        }
    }

    void Start()
    {
        OffAllIndicator();
        InnerStart();
        collider = GetComponent<BoxCollider>();
    }

    protected abstract void InnerStart();

    private void OnMouseDown()
    {
        // Each mouse handler checks the interactable flag, then the editor flag, before
        // forwarding.
        if (!InteractableTile)
            return;

        if(!enableClickForEditor)
            return;

        TileInputManager.Instance.MouseDownTile(this);
    }

    private void OnMouseUp()
    {
        if (!InteractableTile)
            return;

        if (!enableClickForEditor)
            return;

        TileInputManager.Instance.MouseUpTile(this);
        
    }

    private void OnMouseEnter()
    {
        if (!InteractableTile)
            return;

        if (!enableClickForEditor)
            return;

        TileInputManager.Instance.MouseEnterTile(this);
    }

    //--------------indicatorfunctions-------------
    public void ReadyOffAllIndicators()
    {

    }

    public void OffAllIndicator()
    {
        OffIndicator(RoadDirection.Down);
        OffIndicator(RoadDirection.Left);
        OffIndicator(RoadDirection.Right);
        OffIndicator(RoadDirection.Up);
    }
    public void ReadyOffAllIndicator()
    {
        ReadyOffIndicator(RoadDirection.Down);
        ReadyOffIndicator(RoadDirection.Left);
        ReadyOffIndicator(RoadDirection.Right);
        ReadyOffIndicator(RoadDirection.Up);
    }
    public void ApplyAllIndicator()
    {
        ApplyIndicatorState(RoadDirection.Down);
        ApplyIndicatorState(RoadDirection.Left);
        ApplyIndicatorState(RoadDirection.Right);
        ApplyIndicatorState(RoadDirection.Up);
    }

    public void OffIndicator(RoadDirection dir)
    {
        // Turning a side off hides both its fail marker and its success indicator.
        FailIndicator[(int)dir].SetActive(false);
        SuccessIndicator[(int)dir].Hide();
    }

    public void ShowSuccessIndicatorAnim(RoadDirection dir)
    {
        SuccessIndicator[(int)dir].ShowAnyway();
    }

    public void ReadyOffIndicator(RoadDirection dir)
    {
        SuccessIndicator[(int)dir].HideAndRememberState();
    }

    public void ReadyOnIndicator(RoadDirection dir)
    {
        SuccessIndicator[(int)dir].ShowState();
    }

    public void ApplyIndicatorState(RoadDirection dir)
    {
        SuccessIndicator[(int)dir].ApplyState();
    }

    public void OnFailIndicator(RoadDirection dir)
    {
        // The success indicator is hidden so that only the fail marker shows on that side.
        FailIndicator[(int)dir].SetActive(true);
        SuccessIndicator[(int)dir].Hide();
    }
    //--------------------------------------------
  
    private void SetTileModelActive(bool flag)
    {
        TileModelRoot.SetActive(flag);
    }

    private bool boundIncreased;
    /// <summary>
    /// Only a flag is toggled, so repeated Increase or Decrease calls change nothing after the
    /// first.
    /// </summary>
    public void IncreaseTouchBound()
    {
        if (boundIncreased)
            return;

        boundIncreased = true;
    }
    public void DecreaseTouchBound()
    {
        if (!boundIncreased)
            return;

        boundIncreased = false;
    }
}
