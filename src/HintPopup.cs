/*
 * Hint popup that activates itself with an open clip, closes by playing a close clip and
 * deactivating when it ends, and can offer a rewarded video that grants one hint.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HintPopup : MonoBehaviour
{
    public bool IsOpening { get; private set; }
    public Animation imageAnim;

    public void Open()
    {
        // A close still running from before would hide the popup again.
        StopAllCoroutines();
        gameObject.SetActive(true);
        imageAnim.Play("Tutorial_Open");
        IsOpening = true;
    }

    public void ShowAd()
    {
        // The popup closes before the video starts, and a hint is added only when the callback
        // reports success.
        Close();
        SoldeFen.AdMob.Instance.ShowVideo((success) =>
        {
            if (success)
            {
                GamePlayer.Instance.AddOneHint();
            }
        });
    }

    public void Close()
    {
        IsOpening = false;
        StartCoroutine(CloseCoroutine());
        
    }

    IEnumerator CloseCoroutine()
    {
        imageAnim.Play("Tutorial_Off");
        // Deactivation waits for the close clip; if Open runs meanwhile, its StopAllCoroutines
        // cancels this step.
        yield return imageAnim.WaitForEnd();
        gameObject.SetActive(false);

    }
}
