/*
 * Slide panel shown on stage clear: it starts parked at the closed position, slides open after a
 * delay on GamePlayer's clear event and slides closed at once when play stops. Each slide goes
 * through a wait coroutine whose handle is tracked, so a new request cancels the old one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IngameClearPanelUI : SlidePanelUI
{
  
    [SerializeField] List<Button> buttons;
    

    Coroutine animCoroutine;
    protected  new   void Start()
    {
        base.Start();

        // The base Start only computes closeY and openY; this moves the panel to the closed
        // position right away.
        var vec = targetPanel.anchoredPosition;
        vec.y = closeY;
        targetPanel.anchoredPosition = vec;
    }
    void OnEnable()
    {
        if (GamePlayer.Instance == null) return;
        GamePlayer.Instance.OnStopPlayUIDel += HidePanel;
        GamePlayer.Instance.OnClearUIDel += ShowPanel;
    }

    private void OnDisable()
    {
        if (GamePlayer.Instance == null) return;
        GamePlayer.Instance.OnStopPlayUIDel -= HidePanel;
        GamePlayer.Instance.OnClearUIDel -= ShowPanel;
    }

    void ShowPanel()
    {

        for (int i = 0; i < buttons.Count; i++)
            buttons[i].interactable = true;
        // With the default animTime of 1 the slide is started after about 0.33 seconds, and
        // OpeningPanel(true) then waits a further waitSecs before moving.
        StartAnim(OpeningPanel(true), animTime /3f);
    }

    public void HidePanel()
    {
        for (int i = 0; i < buttons.Count; i++)
            buttons[i].interactable = false;
        StartAnim(ClosingPanel(), 0f);
    }

    void StartAnim(IEnumerator anim, float time = 0f)
    {
        if (animCoroutine != null)
        {
            StopCoroutine(animCoroutine);
        }
        animCoroutine = StartCoroutine(BeginAnimAfterWait(anim, time));
    }

    IEnumerator BeginAnimAfterWait(IEnumerator anim, float time)
    {
        yield return new WaitForSeconds(time);
        // The handle is replaced by the slide coroutine so a later StartAnim stops the slide
        // itself, not only the finished wait.
        animCoroutine = StartCoroutine(anim);
    }
}
