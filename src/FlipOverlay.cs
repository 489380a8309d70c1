/*
 * Plays two short effects as Unity coroutines. Flip stores a pitch, plays the flip sound at that
 * pitch and eases a transform's scale toward a slightly widened target for about one second.
 * FlipResource fires the "Patch" trigger on each animator in turn, 0.12 s apart.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlipOverlay : MonoBehaviour
{
    private float pitch;
    
    public void Flip(Transform t, float pitch)
    {
        this.pitch = pitch;
        StartCoroutine(FlipCoroutine(t));
    }
    
    public void FlipResource(Animator[] platformClips)
    {
        StartCoroutine(PlatformFlipCoroutine(platformClips));
    }
    
    IEnumerator PlatformFlipCoroutine(Animator[] animators)
    {
        foreach(var animator in animators)
        {
            animator.SetTrigger("Patch");
            yield return new WaitForSeconds(0.12f);
        }
    }

    IEnumerator FlipCoroutine(Transform overlay)
    {
        float timer = 0f;
        float limit = 1f;
        Vector3 targetVector = new Vector3(1.05f, 1, 1.05f);
        AudioManager.Instance.PlayFlipSound(pitch);
        while (timer <limit)
        {
            // Lerping from the current scale by 0.2 each frame closes 20% of the remaining gap per
            // frame, so how fast it settles depends on frame rate.
            overlay.localScale = Vector3.Lerp(overlay.localScale, targetVector, 0.2f);
            timer += Time.deltaTime;
            yield return null;
        }
    }
}
