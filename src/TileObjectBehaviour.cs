/*
 * Base for objects placed on a tile: it binds to a TileObject's init and reset events and to
 * GamePlayer's reset event, and it drops in or lifts out its child visuals. Awake fixes the local
 * position. Init subscribes the three handlers and applies the tile's current info at once, and
 * OnDisable removes the subscriptions. Subclasses supply UpdateInfo and the two reset hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Firebase.Analytics;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public abstract class TileObjectBehaviour : MonoBehaviour
{
    private Vector3 originalPosition;
    public bool IsRemoveTile;
    private TileScript replacedTile;
    private const float maxSpeed = 30f;
    /// <summary>
    /// True when the object is flagged for removal or when Awake found a TileScript under it.
    /// </summary>
    public bool IsReplaceTile
    {
        get
        {
            if (IsRemoveTile)
            {
                return true;
            }
            return replacedTile != null;
        }
    }

    public virtual TileObject TileObject { get; protected set; }

    public void Awake()
    {
        // Centres the object on X and Z while keeping the height that AppearRoutine returns it to.
        transform.localPosition = new Vector3(0, transform.localPosition.y, 0);
        
        originalPosition = transform.localPosition;
        // GetComponentInChildren also checks this object itself, and any TileScript it finds is
        // disabled so it stops updating.
        if (GetComponentInChildren<TileScript>())
        {
            replacedTile = GetComponentInChildren<TileScript>();
            replacedTile.enabled = false;
        }
    }

    public virtual void Init(TileObject tile)
    {
        this.TileObject = tile;
        tile.InitDel += UpdateInfo;
        tile.ResetDel += ResetTileObjectLogic;
        if (GamePlayer.Instance != null)
        {
            GamePlayer.Instance.OnResetBehaviourDel += this.ResetTileObjectAnim;
        }

        // Applies the current state right away, without waiting for the tile's next init event.
        UpdateInfo(tile.GenerateInfo());
    }


    protected abstract void UpdateInfo(TileObjectInfo info);

    private void OnDisable()
    {
        if (this.TileObject != null)
        {
            this.TileObject.InitDel -= this.UpdateInfo;
            this.TileObject.ResetDel -= this.ResetTileObjectLogic;
        }

        if (GamePlayer.Instance != null)
        {
            GamePlayer.Instance.OnResetBehaviourDel -= this.ResetTileObjectAnim;
        }
    }

    public abstract void ResetTileObjectLogic();

    public abstract void ResetTileObjectAnim();

    public virtual void UpdateBehavior()
    {
    }

    public virtual bool Interactable(Truck truck)
    {
        return false;
    }

    public virtual IEnumerator PlayAnimation(int amount, WaterType waterType, TruckBehaviour truckB)
    {
        yield return null;
    }

    public virtual void initUI(WaterUI uiPrefab, Canvas mainCanvas)
    {

    }

    public virtual void OnCompleteAnim()
    {
        
    }

    public virtual void OffCompleteAnim()
    {
        
    }
    
    public void HideBehaviour()
    {
        // Without the include-inactive flag, only active transforms are visited, and the parent
        // check limits the loop to direct children.
        foreach (Transform child in this.GetComponentsInChildren<Transform>())
        {
            if (child.parent == transform)
            {
                child.gameObject.SetActive(false);
            }
        }
    }

    [Obsolete]
    public IEnumerator AppearRoutine()
    {
        ParticleSystem par = Instantiate(Resources.Load<ParticleSystem>("Prefab/DeployParticle"), this.transform);
        var parSystem = par.GetComponent<ParticleSystem>();

        foreach (Transform child in this.GetComponentsInChildren<Transform>(true))
        {
            if (child.parent == transform)
            {
                child.gameObject.SetActive(true);
            }
        }

        // Each frame, speed grows by 9.8 times the frame time, and the drop covers that many
        // units, clamped to what remains. At 60 fps, falling 60 units takes about 27 frames.
        transform.localPosition = Vector3.up * 60;

        float speed = 0;
        float move = 0;
        parSystem.Stop();
        while (this.transform.localPosition.y > this.originalPosition.y)
        {
            speed += Time.deltaTime * 9.8f;
            move = Mathf.Min(speed, transform.localPosition.y - originalPosition.y);
            this.transform.localPosition -= Vector3.up * move;
            yield return null;
        }
        this.transform.localPosition = new Vector3(0, originalPosition.y, 0);
        parSystem.Play();
    }

    public IEnumerator GoodByeRoutine()
    {
        // The particle object becomes a direct child, so the final loop deactivates it with the
        // rest.
        ParticleSystem par = Instantiate(Resources.Load<ParticleSystem>("Prefab/DeployParticle"), this.transform);
        var parSystem = par.GetComponent<ParticleSystem>();

        float speed = 0;
        float move = 0;
        parSystem.Play();
        // Particles play for a quarter second first; the rise then mirrors AppearRoutine's
        // acceleration up to a local height of 60.
        yield return new WaitForSeconds(0.25f);
        while (this.transform.localPosition.y < 60)
        {
            speed += Time.deltaTime * 9.8f;
            move = Mathf.Min(speed, 60-transform.localPosition.y);
            this.transform.localPosition += Vector3.up * move;
            yield return null;
        }
        parSystem.Stop();

        foreach (Transform child in this.GetComponentsInChildren<Transform>(true))
        {
            if (child.parent == transform)
            {
                child.gameObject.SetActive(false);
            }
        }
    }
}
