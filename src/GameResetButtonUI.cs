/*
 * Reset button that asks IngameUIManager to reset the game and replays its own default clip;
 * GamePlayButtonUI calls Show and Hide to bring it in or out.
 */
using UnityEngine;

public class GameResetButtonUI : MonoBehaviour
{
    Animation anim;

    // Start is called before the first frame update
    void Start()
    {
        anim = GetComponent<Animation>();
    }

   public void ResetGamePlay()
    {
        IngameUIManager.Instance.PushResetButton();
        // Stopping first makes the clip restart from the beginning even while it is still playing.
        anim.Stop();
        anim.Play();
    }

    public void Show()
    {
        StopAllCoroutines();
        StartCoroutine(anim.Play("Btn_Show", false, null));
    }

    public void Hide()
    {
        StopAllCoroutines();
        StartCoroutine(anim.Play("Btn_Hide", false, null));
    }
}
