/*
 * The lobby scene's controller. It waits for ResourceLoader, merges the cloud copy into the player
 * data, binds each main chapter island and its prime partner, and opens a clicked unlocked stage
 * in the Ingame scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace IsoLobby
{
    public class LobbyManager : MonoBehaviour
    {
        public List<ChapterCell> mainChapters;
        public List<ChapterCell> primeChapters;

        private IEnumerator Start()
        {
            GamePlayEvents.ScreenView(GamePlayEvents.eScreen.Lobby);
            yield return FindObjectOfType<ResourceLoader>().WaitForLoad();

            var player = GlobalVariables.PlayerInfo;
            var holder = ChapterDataHolder.Instance;
            // MergeClears merges only chapters held here, so each chapter gets its clear entries first.
            foreach (var chapter in holder.ChapterDataDic.Values)
            {
                player.IsStageClear(chapter.ChapterFileName, chapter.Stages.Count - 1);
            }
            foreach (var pair in SoldeFen.GPGSManager.Instance.LoadCloud())
            {
                player.MergeEncryptDataAndSave(pair.Key, pair.Value);
            }
            player.SaveAllPlayerData();

            for (int i = 0; i < holder.MainChapterCount && i < mainChapters.Count; i++)
            {
                InitCell(mainChapters[i], holder.GetMainChapterData(i).ChapterFileName, primeChapters[i], true);
                InitCell(primeChapters[i], holder.GetPrimeChapterInMainChapter(i).ChapterFileName, mainChapters[i], false);
            }
            GlobalVariables.TutorialInitiated = true;
        }

        void InitCell(ChapterCell cell, string chapterName, ChapterCell friend, bool isMain)
        {
            // A chapter unlocked since the last visit is marked shown and plays its open clip.
            bool newlyOpened = GlobalVariables.PlayerInfo.IsChapterUnlocked(chapterName) && !GlobalVariables.PlayerInfo.IsShownChapter(chapterName);
            if (newlyOpened)
            {
                GlobalVariables.PlayerInfo.ChapterShown(chapterName);
            }
            cell.InitChapter(chapterName, friend, isMain);
            cell.StageOnClicked += OpenStage;
            cell.GetComponent<Button>().onClick.AddListener(() =>
            {
                AudioManager.Instance.PlayLobbyButtonClick();
                GamePlayEvents.LobbyChapter(chapterName);
                cell.Toggle(true);
            });
            if (cell.IsUnlocked)
            {
                cell.EnableChapterButton();
            }
            if (newlyOpened)
            {
                StartCoroutine(isMain ? cell.MainChapterOpenAnim() : cell.PrimeChapterOpenAnim());
            }
        }

        void OpenStage(StageCell stage)
        {
            if (!GlobalVariables.PlayerInfo.IsStageUnlocked(stage.ChapterName, stage.StageIndex))
            {
                return;
            }
            AudioManager.Instance.PlayLobbyButtonClick();
            GlobalVariables.CurrentGameMode = GlobalVariables.GameMode.RealGame;
            GlobalVariables.SelectedChapterName = stage.ChapterName;
            GlobalVariables.StageIndex = stage.StageIndex;
            GlobalVariables.StageFromLobby = true;
            GamePlayEvents.LobbyStage(stage.ChapterName, stage.StageIndex);
            SceneManager.LoadScene("Ingame");
        }
    }
}
