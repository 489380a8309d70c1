/*
 * Shows the tutorial picture for the selected chapter and stage, then reveals a close button after
 * one second; clicking it plays the button and closing animations in turn before hiding the popup
 * and raising OnClosed. The isOpening flag blocks Close until the button has appeared and once
 * the close has begun.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialPopup : MonoBehaviour
{
    public Image tutorialImage;

    public Button closeButton;

    public Animation imageAnim;

    public Animation buttonAnim;

    private bool isOpening = true;

    public bool IsOpening
    {
        get => isOpening;
        set => isOpening = value;
    }

    public event System.Action OnClosed;

    private void Init()
    {
        closeButton.onClick.RemoveAllListeners();
        closeButton.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlayUIButtonClick();
            Close();
        });

        closeButton.gameObject.SetActive(false);
    }

    private System.Collections.IEnumerator closeBtnActiveCoroutine()
    {
        yield return new WaitForSeconds(1f);
        closeButton.gameObject.SetActive(true);
        buttonAnim.Play("Btn_Appear");
        isOpening = false;
    }


    public void Close()
    {
        // Clicks are ignored while the open or close sequence runs; isOpening clears only once the
        // delayed button appears.
        if (isOpening)
        {
            return;
        }
        isOpening = true;
        StartCoroutine(CloseCoroutine());
    }

    private void CloseImmediate()
    {
        gameObject.SetActive(false);
        OnClosed?.Invoke();
    }

    private System.Collections.IEnumerator CloseCoroutine()
    {
        buttonAnim.Play("Btn_Active");
        // Each animation finishes before the next starts, so the image hides only after the button
        // animation.
        yield return buttonAnim.WaitForEnd();

        imageAnim.Play("Tutorial_Off");
        yield return imageAnim.WaitForEnd();
        CloseImmediate();
    }

    public void Open()
    {
        int chapterNum = ChapterDataHolder.Instance.MainChapterNameList.IndexOf(GlobalVariables.SelectedChapterName);

        // A chapter name missing from the list gives -1; then, or when the stage has no tutorial,
        // the popup hides and OnClosed fires at once.
        if (chapterNum == -1 || !GlobalVariables.TutorialExists[chapterNum][GlobalVariables.StageIndex])
        {
            CloseImmediate();
            isOpening = false;
            return;
        }

        tutorialImage.sprite = GlobalVariables.TutorialImages[chapterNum][GlobalVariables.StageIndex];
        isOpening = true;
        gameObject.SetActive(true);
        Init();
        imageAnim.Play("Tutorial_Open");

        StartCoroutine(closeBtnActiveCoroutine());
    }
}
