/*
 * Slide panel of hint item buttons that disables its buttons and slides closed when GamePlayer
 * starts play, and enables them and slides open when play stops. It listens to those events only
 * while the component is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HintItemPanelUI : SlidePanelUI
{
    [SerializeField] List<Button> buttons;
   

    Coroutine animCoroutine;
    void OnEnable()
    {
        // With no GamePlayer at enable time the panel is not subscribed and ignores play events
        // until it is enabled again.
        if (GamePlayer.Instance == null) return;
        GamePlayer.Instance.OnStartPlayUIDel += HidePanel;
        GamePlayer.Instance.OnStopPlayUIDel += ShowPanel;
    }

    private void OnDisable()
    {
        if (GamePlayer.Instance == null) return;
        GamePlayer.Instance.OnStartPlayUIDel -= HidePanel;
        GamePlayer.Instance.OnStopPlayUIDel -= ShowPanel;
    }

    void ShowPanel()
    {

        for (int i = 0; i < buttons.Count; i++)
            buttons[i].interactable = true;
        StartAnim(OpeningPanel());
    }

    void HidePanel()
    {
        for (int i = 0; i < buttons.Count; i++)
            buttons[i].interactable = false;
        StartAnim(ClosingPanel());
    }

    void StartAnim(IEnumerator anim)
    {
        // Stopping the previous slide keeps an opening and a closing coroutine from moving the
        // panel at the same time.
        if (animCoroutine != null)
        {
            StopCoroutine(animCoroutine);
        }
        animCoroutine = StartCoroutine(anim);
    }
}
