/*
 * Speed toggle whose animation mirrors the fast or slow state reported by IngameUIManager, first
 * from the saved speed mode at start and then after each press.
 */
using UnityEngine;

public class GameSpeedButtonUI : MonoBehaviour
{
    Animation anim;
    // Start is called before the first frame update
    void Start()
    {
        anim = GetComponent<Animation>();
        if (IngameUIManager.Instance.InitSpeedButton())
        {
            // Setting the clip time before playing starts it 2.5 seconds in rather than from the
            // beginning.
            anim["Btn_ToggleOn"].time = 2.5f;
            StartCoroutine(anim.Play("Btn_ToggleOn", false, null));
        }         
    }

    public void ChangeSpeed()
    {
        AudioManager.Instance.PlayUIButtonClick();
        // The result is the speed state after the press; when input is blocked it is the previous
        // state, so the matching clip is replayed.
        if (IngameUIManager.Instance.PushSpeedButton())
        {
            StopAllCoroutines();
            StartCoroutine(anim.Play("Btn_ToggleOn", false, null));
        }
        else
        {
            StopAllCoroutines();
            StartCoroutine(anim.Play("Btn_ToggleOff", false, null));
        }
    }
}
