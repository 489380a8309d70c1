/*
 * Loads chapter data and then map prefabs, one after the other, when the component starts.
 * WaitForLoad lets other coroutines yield until both have finished.
 */
using System.Collections;
using UnityEngine;

public class ResourceLoader : MonoBehaviour
{
    private static ResourceLoader instance;

    public static ResourceLoader Instance => instance;

    private bool endLoad;  

    public IEnumerator WaitForLoad()
    {
        while (!endLoad)
        {
            yield return null;
        }
    }

    private IEnumerator Start()
    {
        // The static instance is set before loading begins, so callers can reach WaitForLoad while
        // loading runs.
        instance = this;

        var chapterLoader = ChapterDataHolder.LoadInstanceAsync(StartCoroutine);
        var prefabLoader = MapGenerator.LoadPrefabsAsync();

        yield return instance.StartCoroutine(chapterLoader);
        yield return instance.StartCoroutine(prefabLoader);
        endLoad = true;
    }
}
