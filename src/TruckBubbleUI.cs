/*
 * Speech bubble that follows the truck on screen, converting the truck's world position to canvas
 * coordinates every frame. It shows a given string or a random clear line, taking the perfect list
 * when GamePlayer reports a star, and each show restarts the Animator's Show trigger. When play
 * stops, the bubble is hidden. The bubble body objRect starts hidden with zero size.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class TruckBubbleUI : MonoBehaviour
{
    [SerializeField] List<string> clearSpeechList;
    [SerializeField] List<string> perfectClearSpeechList;

    [SerializeField] TextMeshProUGUI textBubble;
    [SerializeField] RectTransform objRect;
    [SerializeField] Animator animator;

    Coroutine animCoroutine;

    // Start is called before the first frame update
    void Start()
    {
        objRect.gameObject.SetActive(false);
        objRect.sizeDelta = Vector2.zero;

    }

    void OnEnable()
    {
        // With no GamePlayer at enable time, stopping play never hides the bubble.
        if (GamePlayer.Instance == null) return;
        GamePlayer.Instance.OnStopPlayUIDel += HideBubble;
    }

    private void OnDisable()
    {
        if (GamePlayer.Instance == null) return;
        GamePlayer.Instance.OnStopPlayUIDel -= HideBubble;
    }

    public void ShowBubbleString(string str)
    {
        textBubble.text = str;
        StartAnim(BeginShowBubble());
    }

    public void PopBubble()
    {
        objRect.gameObject.SetActive(true);
        SetBubblePosition();
        ShowBubbleClear(GamePlayer.Instance.IsStar);
    }

    void Update()
    {
        SetBubblePosition();
    }

    void SetBubblePosition()
    {
        // Positioning is skipped until a tile map with a truck exists.
        if (GamePlayer.Instance == null || GamePlayer.Instance.tileMap == null) return;
        if (GamePlayer.Instance.tileMap.truck == null) return;
        var position = GamePlayer.Instance.tileMap.truck.Behaviour.transform.position;

        var clearUIRect = GetComponent<RectTransform>();
        // WorldToScreenPoint gives pixels and dividing by the canvas scale turns them into canvas
        // units; screen x 1080 at scale 0.5 becomes anchored x 2160.
        var scrPos = Camera.main.WorldToScreenPoint(position);
        var canvasScaleFactor = IngameUIManager.Instance.MainCanvas.GetComponent<RectTransform>().localScale;
        scrPos.x /= canvasScaleFactor.x;
        scrPos.y /= canvasScaleFactor.y;
        clearUIRect.anchoredPosition = scrPos;
    }

    void ShowBubbleClear(bool perfect)
    {
        if (perfect)
            ShowTextPerfectClear();
        else
            ShowTextClear();
        StartAnim(BeginShowBubble());
    }

    void StartAnim(IEnumerator target)
    {
        if (animCoroutine != null)
        {
            StopCoroutine(animCoroutine);
        }
        animCoroutine = StartCoroutine(target);
    }

   

    void ShowTextClear()
    {
        // The int overload excludes the upper bound, so any entry can be picked; the list must not
        // be empty.
        int index = Random.Range(0, clearSpeechList.Count);
        textBubble.text = clearSpeechList[index];
    }

    void ShowTextPerfectClear()
    {
        int index = Random.Range(0, perfectClearSpeechList.Count);
        textBubble.text = perfectClearSpeechList[index];
    }
    IEnumerator BeginShowBubble()
    {
        SetBubblePosition();

        objRect.gameObject.SetActive(false);//   <- 이러고 자리수정한다음 한번 비활성화해줘야 흔들림이 몇천배는 줄어듦
        objRect.gameObject.SetActive(true);// <- 애니메이션 초기값 상정
        animator.SetTrigger("Show");    // <- 다음 프레임부터 애니메이션 시작

        // All work happens before this single yield, after which the coroutine ends.
        yield return null;

    }

    /// <summary>
    /// Hiding deactivates the body at once; no Hide trigger is set.
    /// </summary>
    void HideBubble()
    {
        objRect.gameObject.SetActive(false);
        objRect.gameObject.SetActive(false);
    }

    IEnumerator BeginHideBubble()
    {
        animator.SetTrigger("Hide");
        yield return null;

    }
}
