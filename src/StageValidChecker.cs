/*
 * Runs every stage in a list through the editor and the game one after another. It logs an error
 * for a stage with no solutions, a solution that throws while adding hints, or a run that does not
 * clear.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StageValidChecker : MonoBehaviour
{
    public static StageValidChecker Instance { get; private set; }
    /// <summary>
    /// Keeps the first instance across scene loads and destroys any later copy, so Instance stays
    /// the first one.
    /// </summary>
    void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        Instance = this;
    }

    public void CheckAllStagesValid(List<string> stages)
    {
        // Stops a check already running so two passes never drive the editor at once.
        StopAllCoroutines();
        StartCoroutine(CheckAllStageCoroutine(stages));
    }

    IEnumerator CheckAllStageCoroutine(List<string> stages)
    {
        foreach (var stage in stages)
        {
            // The waits of one frame give the loaded stage and the started game a frame to set up
            // before the next step runs; the editor scene, reloaded after a closed stage, is waited for.
            MapEditorManager editor;
            while ((editor = FindObjectOfType<MapEditorManager>()) == null) yield return null;
            editor.LoadStage(stage);
            yield return null;
            editor.StartGame();
            yield return null;

            var player = FindObjectOfType<GamePlayer>();
            bool hadError = false;

            if (player.SolutionCount == 0)
            {
                Debug.LogError(stage + " doesn't have solutions!");
                player.CloseStage();
                yield return null;
                continue;
            }

            // An exception from adding hints is caught so one broken stage does not end the pass.
            try { player.AddAllHints(); }
            catch (System.Exception) {
                hadError = true;
                Debug.LogError(stage + " solution has error!!!!");
                player.CloseStage();
            }

            if(hadError)
            {
                yield return null;
                continue;
            }

            yield return null;

            if (!player.RunGameOnly())
            {
                Debug.LogError(stage + " not cleared!!");
            }
            player.CloseStage();
            yield return null;

        }
    }
}
