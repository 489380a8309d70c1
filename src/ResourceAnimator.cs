/*
 * Moves a resource model onto a cargo transform over MaxTime seconds and drives its Animator
 * through triggers and a Pack flag. The reset methods stop any running move and restore the local
 * pose cached in Awake.
 */
using System.Collections;
using UnityEngine;

public class ResourceAnimator : MonoBehaviour
{
    public static float MaxTime = 0.4f;
    private Animator anim;
    private Vector3 initPos;
    private Quaternion initRot;

    private void Awake()
    {
        anim = GetComponentInChildren<Animator>();
        initPos = transform.localPosition;
        initRot = transform.localRotation;
    }

    public IEnumerator BeginTransitRootToDest(Transform cargoT)
    {
        // The coroutine is only started while the object itself is active; otherwise the caller's
        // wait ends at once.
        if (gameObject.activeSelf == true)
        {
            yield return StartCoroutine(TransitRootToDest(cargoT));
        }
    }

    public IEnumerator TransitRootToDest(Transform cargoT)
    {
        Vector3 sPos = transform.position;
        Quaternion sRot = transform.rotation;

        float timer = MaxTime;
        Vector3 dPos = cargoT.position;
        Quaternion dRot = cargoT.rotation;

        AudioManager.Instance.PlayTruckGive();
        while (timer > 0f)
        {
            timer -= Time.deltaTime;
            // timer / MaxTime falls from 1 to 0, so the position goes from the start to the cargo
            // position.
            transform.position = Vector3.Lerp(dPos, sPos, timer / MaxTime);
            if (timer >= MaxTime / 2f)
            {
                // Rotation finishes in the first half: with MaxTime 0.4, timer 0.3 gives weight
                // 0.5 and timer 0.2 reaches the cargo rotation.
                transform.rotation = Quaternion.Lerp(dRot, sRot, (timer - (MaxTime / 2f)) / (MaxTime / 2f));
            }
            yield return null;
        }

        // The last frame can drive timer below zero, so the final pose is set exactly.
        transform.position = dPos;
        transform.rotation = dRot;

        yield return null;   // 1 frame wait
        yield return new WaitForSeconds(0.05f); // for feel
    }

    public void ResetUnpacked() {
        StopAllCoroutines();
        transform.localPosition = initPos;
        transform.localRotation = initRot;
        anim.SetTrigger("Reset");
    }

    public void ResetPakced() {
        StopAllCoroutines();
        transform.localPosition = initPos;
        transform.localRotation = initRot;
        anim.SetBool("Pack", true);
        anim.SetTrigger("ResetPacked");
    }
    
    public void SetGiveAfter() {
        anim.SetBool("Pack", true);
        anim.SetTrigger("GiveAfter");
    }

    public void SetPack(bool flag) {
        anim.SetBool("Pack", flag);
    }

    public void SetPick()
    {
        anim.SetTrigger("Pick");
    }

    public void Hide()
    {
        anim.SetTrigger("Hide");
    }

    public void SetGive()
    {
        anim.SetTrigger("Give");
    }

    public void SetMix()
    {
        anim.SetTrigger("Mix");
    }
}
