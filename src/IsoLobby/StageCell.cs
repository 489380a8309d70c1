/*
 * One stage button on a chapter island. InitStage binds it to a stage of a chapter by file name
 * and index. The tutorial and scenery lookups fill the GlobalVariables tables that the stage scene
 * reads: TutorialExists/TutorialImages by main chapter and stage, and OuterPrefabExists/
 * OuterPrefabs by group (0 main, 1 prime), chapter and stage. A stage without its own art gets
 * none: no tutorial popup and random scenery.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace IsoLobby
{
    public class StageCell : MonoBehaviour
    {
        /// <summary>
        /// Raised the frame after a click, once every listener of the click has run.
        /// </summary>
        public UnityEvent OnClickEnd = new UnityEvent();

        public string ChapterName { get; private set; }
        public int StageIndex { get; private set; }
        private string stageName;

        public bool IsCleared => GlobalVariables.PlayerInfo.IsStageClear(ChapterName, StageIndex);

        public void InitStage(string chapterFileName, int index)
        {
            ChapterName = chapterFileName;
            StageIndex = index;
            stageName = ChapterDataHolder.Instance.GetChapterData(chapterFileName).Stages[index].Name;

            // Removed first so a cell initialised again keeps a single listener.
            Button btn = GetComponent<Button>();
            btn.onClick.RemoveListener(OnClicked);
            btn.onClick.AddListener(OnClicked);
        }

        void OnClicked()
        {
            StartCoroutine(ClickEndRoutine());
        }

        IEnumerator ClickEndRoutine()
        {
            yield return null;
            OnClickEnd.Invoke();
        }

        /// <summary>
        /// Main chapter stages only; a chapter outside the main list is skipped.
        /// </summary>
        public void UpdateTutorialInfo()
        {
            int chapterIndex = ChapterDataHolder.Instance.MainChapterNameList.IndexOf(ChapterName);
            if (chapterIndex == -1)
            {
                return;
            }
            if (GlobalVariables.TutorialExists == null)
            {
                var chapters = MainChapters();
                GlobalVariables.TutorialExists = new bool[chapters.Count][];
                GlobalVariables.TutorialImages = new Sprite[chapters.Count][];
                for (int i = 0; i < chapters.Count; i++)
                {
                    GlobalVariables.TutorialExists[i] = new bool[chapters[i].Stages.Count];
                    GlobalVariables.TutorialImages[i] = new Sprite[chapters[i].Stages.Count];
                }
            }

            // The picture is the Sprite at Tutorial/<stage>; the untyped load tells whether any
            // asset is there (null when none), where a typed Sprite load may give a placeholder.
            string path = "Tutorial/" + stageName;
            bool exists = Resources.Load(path) != null;
            GlobalVariables.TutorialExists[chapterIndex][StageIndex] = exists;
            GlobalVariables.TutorialImages[chapterIndex][StageIndex] = exists ? Resources.Load<Sprite>(path) : null;
        }

        /// <summary>
        /// The stage's own scenery is the prefab at Outer/&lt;stage&gt; holding a MapOuterObject;
        /// without one the stage scene spawns random scenery.
        /// </summary>
        public void UpdatePrefabInfo(bool isMain)
        {
            var holder = ChapterDataHolder.Instance;
            int group = isMain ? 0 : 1;
            int chapterIndex = isMain ? holder.MainChapterNameList.IndexOf(ChapterName) : holder.PrimeChapterNameDic.Values.IndexOf(c => c == ChapterName);
            if (chapterIndex == -1)
            {
                return;
            }
            if (GlobalVariables.OuterPrefabExists == null)
            {
                var main = MainChapters();
                var prime = new List<ChapterData>();
                foreach (var primeName in holder.PrimeChapterNameDic.Values)
                {
                    prime.Add(holder.GetChapterData(primeName));
                }
                GlobalVariables.OuterPrefabExists = new bool[][][] { new bool[main.Count][], new bool[prime.Count][] };
                GlobalVariables.OuterPrefabs = new MapOuterObject[][][] { new MapOuterObject[main.Count][], new MapOuterObject[prime.Count][] };
                for (int i = 0; i < main.Count; i++)
                {
                    GlobalVariables.OuterPrefabExists[0][i] = new bool[main[i].Stages.Count];
                    GlobalVariables.OuterPrefabs[0][i] = new MapOuterObject[main[i].Stages.Count];
                }
                for (int i = 0; i < prime.Count; i++)
                {
                    GlobalVariables.OuterPrefabExists[1][i] = new bool[prime[i].Stages.Count];
                    GlobalVariables.OuterPrefabs[1][i] = new MapOuterObject[prime[i].Stages.Count];
                }
            }

            MapOuterObject outer = Resources.Load<MapOuterObject>("Outer/" + stageName);
            GlobalVariables.OuterPrefabExists[group][chapterIndex][StageIndex] = outer != null;
            GlobalVariables.OuterPrefabs[group][chapterIndex][StageIndex] = outer;
        }

        static List<ChapterData> MainChapters()
        {
            var holder = ChapterDataHolder.Instance;
            var list = new List<ChapterData>();
            for (int i = 0; i < holder.MainChapterCount; i++)
            {
                list.Add(holder.GetMainChapterData(i));
            }
            return list;
        }
    }
}
