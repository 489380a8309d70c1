/*
 * Switches a stage list screen between a chapter table view and an all-stages view. It shows one
 * panel, disables the button for the shown view and asks that view's manager to restore its list.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class StageListTab : MonoBehaviour
{
    public GameObject chapterTable, all;
    public Button chapterTableButton, allButton;
    public ChapterTableStagesManager chapterManager;
    public AllStagesManager allManager;

    private void Start()
    {
        // The chapter table is the view shown on start.
        OnChapterTableSelected();
    }
    public void OnChapterTableSelected()
    {
        chapterTable.SetActive(true);
        all.SetActive(false);

        chapterTableButton.interactable = false;
        allButton.interactable = true;

        chapterManager.RestoreStageList();
    }
    public void OnAllSelected()
    {
        chapterTable.SetActive(false);
        all.SetActive(true);

        chapterTableButton.interactable = true;
        allButton.interactable = false;

        allManager.RestoreStageList();
    }
}
