/*
 * Play/pause button that asks IngameUIManager to switch the play state; only when that request is
 * accepted does it flip IsGamePlay, show or hide the reset button and play the matching clip.
 */
using UnityEngine;

public class GamePlayButtonUI : MonoBehaviour
{
    [SerializeField] bool IsGamePlay;

    Animation anim;

    public GameResetButtonUI resetButton;
    // Start is called before the first frame update
    void Start()
    {
        anim = GetComponent<Animation>();
    }


    public void ChangeGamePlayState()
    {
        AudioManager.Instance.PlayUIButtonClick();
        // A false return, given while touch input is blocked, leaves the flag, reset button and
        // animation untouched.
        if (IngameUIManager.Instance.PushChangeGamePlayButton(IsGamePlay))
        {
            IsGamePlay = !IsGamePlay;

            if (IsGamePlay)
            {
                resetButton.Show();

                // Stopping the running clip coroutine keeps a quick second press from running two
                // clips at once.
                StopAllCoroutines();
                StartCoroutine(anim.Play("Btn_ChangeToPlay", false, null));
            }
            else
            {
                resetButton.Hide();

                StopAllCoroutines();
                StartCoroutine(anim.Play("Btn_ChangeToPause", false, null));
            }
        }
    }
}
