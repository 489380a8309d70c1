/*
 * Base for panels that slide vertically between a closed and an open anchored y. Start derives
 * both positions from the panel height and pivot side, subclasses run OpeningPanel or ClosingPanel
 * as coroutines, and animState tracks the phase, with AfterOpen as a hook after each finished
 * opening.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SlidePanelUI : MonoBehaviour
{
  
    protected enum PanelAnimState
    {
        Open = 1,
        Close = 0,
        Closing = 2,
        Opening = 3,
        Activate = 4
    }

    enum PivotPoint
    {
        Top = 0,
        Botton = 1
    }

    [SerializeField] PivotPoint pivotPoint;
    protected PanelAnimState animState;
    [SerializeField] protected RectTransform targetPanel;
    [SerializeField] protected readonly float animTime = 1f;
    [SerializeField] protected float waitSecs = 0.8f;
    protected float closeY;
    protected float openY;
    /// <summary>
    /// Subclasses that hide Start with new must call base.Start, or closeY and openY stay 0; for a
    /// Top panel 400 high, closeY is 200 and openY is -200.
    /// </summary>
    protected void Start()
    {
        if (pivotPoint == PivotPoint.Top)
        {
            closeY = targetPanel.rect.height / 2f;
            openY = -targetPanel.rect.height / 2f;
        } else if (pivotPoint == PivotPoint.Botton)
        {
            closeY = -targetPanel.rect.height / 2f;
            openY = targetPanel.rect.height / 2f;
        }
    }

    protected virtual void AfterOpen()
    {

    }
    protected virtual IEnumerator OpeningPanel(bool wait = false)
    {
        
        animState = PanelAnimState.Opening;
        float timer = 0f;
        // The start point is read before any wait, so a position set during the wait is
        // overwritten by the first step.
        Vector2 pos = targetPanel.anchoredPosition;
        if (wait)
        {
            yield return new WaitForSeconds(waitSecs);
        }
        while (timer < animTime)
        {
            timer += Time.deltaTime;
            // pos.y carries the last frame's result, so each step lerps from the current point
            // with a growing fraction and the motion eases out; with animTime 1 at 60 fps the
            // first step covers about 1/60 of the gap, the next about 2/60 of what remains.
            pos.y = Mathf.Lerp(pos.y, openY, timer / animTime);
            targetPanel.anchoredPosition = pos;
            yield return null;
        }

        // Setting the target directly fixes the final position even when the loop runs no
        // iterations.
        pos.y = openY;
        targetPanel.anchoredPosition = pos;
        
        animState = PanelAnimState.Open;
        AfterOpen();
    }

    protected IEnumerator ClosingPanel()
    {
        animState = PanelAnimState.Closing;
        float timer = 0f;
        Vector2 pos = targetPanel.anchoredPosition;
        while (timer < animTime)
        {
            timer += Time.deltaTime;
            // Same easing as opening, toward closeY.
            pos.y = Mathf.Lerp(pos.y, closeY, timer / animTime);
            targetPanel.anchoredPosition = pos;
            yield return null;
        }

        pos.y = closeY;
        targetPanel.anchoredPosition = pos;

        animState = PanelAnimState.Close;
    }
}
