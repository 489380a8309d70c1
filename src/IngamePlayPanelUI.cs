/*
 * Slide panel of in-game play controls that enables its buttons and slides open when GamePlayer
 * stops play, and disables them and slides closed when the stage is cleared, listening only while
 * enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IngamePlayPanelUI : SlidePanelUI
{
  
    [SerializeField] List<Button> buttons;
    

    Coroutine animCoroutine;
    void OnEnable()
    {
        if (GamePlayer.Instance == null) return;
        GamePlayer.Instance.OnStopPlayUIDel += ShowPanel;
        GamePlayer.Instance.OnClearUIDel += HidePanel;
    }

    private void OnDisable()
    {
        if (GamePlayer.Instance == null) return;
        GamePlayer.Instance.OnStopPlayUIDel -= ShowPanel;
        GamePlayer.Instance.OnClearUIDel -= HidePanel;
    }

    void ShowPanel()
    {

        for (int i = 0; i < buttons.Count; i++)
            buttons[i].interactable = true;
        // Passing false skips the waitSecs delay, so the panel starts moving at once.
        StartAnim(OpeningPanel(false));
    }

    void HidePanel()
    {
        for (int i = 0; i < buttons.Count; i++)
            buttons[i].interactable = false;
        StartAnim(ClosingPanel());
    }


    void StartAnim(IEnumerator anim)
    {
        // Cancelling the running slide keeps opening and closing from fighting over the panel
        // position.
        if (animCoroutine != null)
        {
            StopCoroutine(animCoroutine);
        }
        animCoroutine = StartCoroutine(anim);
    }
}
