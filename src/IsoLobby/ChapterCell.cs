/*
 * Drives one chapter island in the lobby. It binds each stage cell under the grid to chapter data
 * and counts cleared stages into a 0 to 1 progress value, and the locked, shown and cleared
 * visuals are set from that value. Each cell is paired with a friend cell, one main and one prime.
 * When the friend is open, Show plays a combined transition clip and clears the friend's
 * visibility flag, so at most one of the pair is marked open. InitChapter must run first, because
 * the other members read data through ChapterName. The coroutines play a clip and then yield each
 * frame until the Animation stops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace IsoLobby
{
    public class ChapterCell : MonoBehaviour
    {
        public Transform stagesGrid;
        public TextMeshProUGUI nameText;
        public TextMeshProUGUI LockedNameText;
        public TextMeshProUGUI nameTextClear;
        public GameObject NameRootObj;
        public Image progressImage;
        public Animation chapterCellsAnim;
        public Animation ChapterBtnAnim;
        public Image NextIslandLine;
        public Image PrimeIslandLine;
        public GameObject ChapterImage;
        public GameObject FoldingObject;
        public ChapterMountain MoutainsObj;
        public GameObject ClearDeco;
        public GameObject lockedImage;

        /// <summary>
        /// The other island of the pair. Show reads and clears its StagesVisibility, so it must be
        /// set before Show runs.
        /// </summary>
        ChapterCell _friend;
        [NonSerialized]
        public bool StagesVisibility = false;
        /// <summary>
        /// Cleared stages divided by stage count; for example, 3 of 12 gives 0.25. A value of 1 or
        /// more counts as a cleared chapter.
        /// </summary>
        float chapterProgress = 0f;

        const float crossFadeTime = 0.15f;

        /// <summary>
        /// Right-edge insets of the progress bar at zero and at full progress; SetProgressBar
        /// interpolates between them.
        /// </summary>
        [SerializeField] private float progressMin;

        [SerializeField] private float progressMax;

        public event Action<StageCell> StageOnClicked;

        public event Action<StageCell> StageEndClicked;

        public bool IsUnlocked => GlobalVariables.PlayerInfo.IsChapterUnlocked(ChapterName);

        public bool IsOpened => isOpened;
        /// <summary>
        /// Only SetUIObjs writes this.
        /// </summary>
        private bool isOpened = true;
        #region 초기화 매서드

        public string ChapterName { get; private set; }
        /// <summary>
        /// Looked up from the holder on every access, so it depends on ChapterName being set.
        /// </summary>
        public ChapterData currentChapter => ChapterDataHolder.Instance.GetChapterData(ChapterName);
        public bool isMainChapter { get; private set; } = false;
        public void InitChapter(string name, ChapterCell friend, bool isMain)
        {
            ChapterName = name;
            isMainChapter = isMain;
            _friend = friend;
            HideNextLine();
            // The null check comes after HideNextLine and the field assignments, so those run even
            // when the name is missing.
            if (name == null)
            {
                throw new Exception("프라임 챕터가 없시유");
            }

            List<StageInData> stages = currentChapter.Stages;

            // A mismatch is only logged. The loop still follows the data count, so every stage
            // needs a child at the same index under stagesGrid, and any extra children stay
            // uninitialized.
            if (stages.Count != stagesGrid.childCount)
            {
                Debug.Log($"DANGER: chapter {name} stages count ({stages.Count}) != stagesPrefabs count ({stagesGrid.childCount})");
            }
        
            int clearCnt = 0;
            for (int i = 0; i < stages.Count; i++)
            {
                StageCell stage = stagesGrid.GetChild(i).GetComponent<StageCell>();
                Button btn= stage.GetComponent<Button>();

                // Inner Stage 초기화
                stage.InitStage(ChapterName, i);
                if (stage.IsCleared) clearCnt++;
                // Tutorial info is refreshed only for the main chapter and only before the
                // tutorial has started.
                if (isMain && !GlobalVariables.TutorialInitiated)
                {
                    stage.UpdateTutorialInfo();
                }

                stage.UpdatePrefabInfo(isMain);

                // 스테이지 Onclick인 경우
                btn.onClick.AddListener(() => {
                    StageOnClicked?.Invoke(stage);
                });

                // 클릭 종료 누르는 곳
                stage.OnClickEnd.AddListener(() =>
                {
                    StageEndClicked?.Invoke(stage);
                });
            }

            chapterProgress = (float)clearCnt / stages.Count;

            // The island shows its opened UI only when it is unlocked and also recorded as shown;
            // otherwise the locked visuals are used.
            SetUIObjs(IsUnlocked && GlobalVariables.PlayerInfo.IsShownChapter(currentChapter.ChapterFileName));

            // 운 나쁘면 이미 열려본 챕터인 경우에 이게 먼저 일어날 수도 있음
            StagesVisibility = false;
            // The chapter button stays disabled until EnableChapterButton runs.
            GetComponent<Button>().interactable = false;
        }
        #endregion

        public void EnableChapterButton()
        {
            GetComponent<Button>().interactable = true;
        }

        /// <summary>
        /// Jumps straight to the idle open pose with no transition clip and leaves the friend's
        /// flag alone; it always returns true.
        /// </summary>
        public bool OpenChapterOnIdle()
        {
            ChapterBtnAnim.Stop();
            if (isMainChapter == true)
            {
                chapterCellsAnim.Play("ChapterIdleMain");
            }
            else
            {
                chapterCellsAnim.Play("ChapterIdlePrime");
            }
            StagesVisibility = true;
            return true;
        }

        // True가 열림, False가 닫힘
        public bool Toggle(bool btnAnim)
        {
            if (btnAnim == true)
            {
                ChapterBtnAnim.Stop();
                ChapterBtnAnim.Play("ChapterBtn_Active");
            }

            if (StagesVisibility == true)
            {
                Hide();
                return false;
            }
            else
            {
                Show();
                return true;
            }


        }

        #region 코루틴 매서드

        // 선 그리는 애니메이션
        public IEnumerator DrawLineAnim()
        {
            // PlayQueued waits for any clip already playing, and the loop below waits until every
            // clip has ended, so the coroutine finishes only after the line clip.
            chapterCellsAnim.PlayQueued("NewChapter_LineGo");
            do
            {
                yield return null;
            } while (chapterCellsAnim.isPlaying == true);

            yield break;
        }

        // 메인 챕터 열기 애니메이션
        public IEnumerator MainChapterOpenAnim()
        {
            FoldingObject.SetActive(true);
            AudioManager.Instance.PlayChapterOpen();
            chapterCellsAnim.PlayQueued("NewChapter_Open");
            do
            {
                yield return null;
            } while (chapterCellsAnim.isPlaying == true);
            FoldingObject.SetActive(true);

            yield break;
        }

        // 프라임 챕터 열기 애니메이션
        public IEnumerator PrimeChapterOpenAnim()
        {
            FoldingObject.SetActive(true);
            AudioManager.Instance.PlayChapterOpen();
            chapterCellsAnim.Play("NewPrime_Open");
            do
            {
                yield return null;
            } while (chapterCellsAnim.isPlaying == true);
            yield break;
        } 

        /// <summary>
        /// Chooses the same clip as Hide, but the coroutine waits until the Animation stops.
        /// </summary>
        public IEnumerator CloseChapterAnim()
        {
            if (isMainChapter == true)
            {
                chapterCellsAnim.Play("chapterCloseMain");
            }
            else
            {
                chapterCellsAnim.Play("chapterClosePrime");
            }
            StagesVisibility = false;
            do
            {
                yield return null;
            } while (chapterCellsAnim.isPlaying == true);

            yield break;
        }


        // 총 4가지 경우의 수가 존재함
        // Main -> Prime 인 경우 chapterMainToPrime
        // Prime -> Main 인 경우 chapterPrimeToMain
        // 둘 다 꺼져있을 때 Main을 여는 경우 chapterOpenMain
        // 둘 다 꺼져있을 때 Prime을 여는 경우 chapterOpenPrime
        public void Show()
        {
            if (StagesVisibility == true) return;

            string animName = "";

            // When the friend is open, one combined clip on this cell's Animation covers both
            // islands. Only the friend's flag is cleared; the friend's own Hide is not called.
            if (_friend.StagesVisibility == true)
            {
                if (isMainChapter == true)
                {
                    animName = "chapterPrimeToMain";
                }
                else
                {
                    animName = "chapterMainToPrime";
                }
                _friend.StagesVisibility = false;
            }
            else
            {
                if (isMainChapter == true)
                {
                    animName = "chapterOpenMain";
                }
                else
                {
                    animName = "chapterOpenPrime";
                }

            }
            // Stopping first empties the queue, so the queued clip starts at once instead of after
            // a running one.
            chapterCellsAnim.Stop();
            chapterCellsAnim.PlayQueued(animName);
            StagesVisibility = true;
        }


        /// <summary>
        /// Returns early when the island is already closed, so a second call does not replay the
        /// close clip.
        /// </summary>
        public void Hide()
        {
            if (StagesVisibility == false)
                return;
            chapterCellsAnim.Stop();
            if (isMainChapter == true)
            {
                chapterCellsAnim.Play("chapterCloseMain");
            }
            else
            {
                chapterCellsAnim.Play("chapterClosePrime");
            }

            StagesVisibility = false;
        }

        #endregion

        /// <summary>
        /// Only the main chapter has a next-island line; on the prime cell these calls do nothing.
        /// </summary>
        public void ShowNextLine()
        {
            if (isMainChapter == true)
            {
                NextIslandLine.gameObject.SetActive(true);
            }
        }

        public void HideNextLine()
        {
            if (isMainChapter == true)
            {
                NextIslandLine.gameObject.SetActive(false);
            }
        }


        /// <summary>
        /// A true flag means unlocked and already shown. It turns on the chapter image, progress
        /// bar, name root, folding object and prime line, and turns off the lock image. The name
        /// texts follow progress: the normal title shows below 1 and the clear title shows at 1.
        /// </summary>
        void SetUIObjs(bool opened)
        {
            isOpened = opened;
            ChapterImage.SetActive(opened);

            progressImage.gameObject.SetActive(opened);                   // Progress Bar도 처음 열릴 때 Setactive로 켜주고, 이건 잠깐 안보여도 되니까 동일하게 Setactive로 꺼주기
            lockedImage.SetActive(!opened);

            nameText.text = currentChapter.ChapterNickname;
            LockedNameText.text = nameText.text;
            nameTextClear.text = nameText.text;

            nameText.gameObject.SetActive(chapterProgress < 1);         // Title은 진짜 꺼줘서 클리어했다고 띄우기
            LockedNameText.gameObject.SetActive(!opened);
            nameTextClear.gameObject.SetActive(chapterProgress >= 1);

            NameRootObj.SetActive(opened);                                // NameRootObj는 통채로 비활성화. 어차피 어느 타이밍에든 NameRootObj 안에 텍스트를 꺼주면 보이지 않기 때문에 속도를 위해 상위 오브젝트에서만 비활성화

            FoldingObject.SetActive(opened);

            if (PrimeIslandLine != null)
            {
                PrimeIslandLine.gameObject.SetActive(opened);                 // 열고 닫고는 AnimationEvent로 끄고 켜지만 새로 켜질 때는 Setactive로 켜주어서 닫혀 있는 챕터는 보이지 않도록 하기
            }

            SetProgressBar();
            SetMountains();

            // 이거 안넣어주면 클리어 화면 띄운 다음에 Off-Screen으로 Folding 돼서 Ignore 당함
            if (chapterProgress >= 1)
            {
                ClearDeco.SetActive(true);
            }
            else
            {
                ClearDeco.SetActive(false);
            }
        }

        void SetProgressBar()
        {
            RectTransform rect = progressImage.GetComponent<RectTransform>();

            Vector2 offsetMax = rect.offsetMax;
            // Lerp clamps progress to 0..1. For example, progressMin 200, progressMax 20 and
            // progress 0.5 give an offsetMax.x of -110, which pulls the bar's right edge in by
            // 110.
            offsetMax.x = -Mathf.Lerp(progressMin, progressMax, chapterProgress);

            rect.offsetMax = offsetMax;

        }

        /// <summary>
        /// Mountains follow the unlock state only, not the shown flag, so an unlocked chapter that
        /// has not been shown still displays them, offset by progress.
        /// </summary>
        void SetMountains()
        {
            // 잠겨 있으면
            if(IsUnlocked == false)
            {
                MoutainsObj.gameObject.SetActive(false);
                return;
            }
            MoutainsObj.gameObject.SetActive(true);
            MoutainsObj.SetOffset(chapterProgress);
        }


        /// <summary>
        /// GetComponentsInChildren skips inactive objects by default, so i counts only active stage
        /// cells and can differ from the child index used in InitChapter.
        /// </summary>
        public StageCell GetNthStageCell(int i)
        {
            return stagesGrid.GetComponentsInChildren<StageCell>()[i];
        }
    }
}
