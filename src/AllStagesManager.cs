using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The all-stages tab of the map editor: every stage file, those under Resources/Stage and those
/// the editor saved in the data folder, one button each in name order; a name in both places is
/// listed once, since the saved file is the one that loads.
/// </summary>
public class AllStagesManager : MonoBehaviour
{
    public Transform listRect;
    public GameObject stageButtonPrefab;
    public List<string> Stages = new List<string>();
    public event Action<string> StageSelected;

    const string extension = ".xml";

    private void Awake()
    {
        RestoreStageList();
    }
    public void RestoreStageList()
    {
        // Clears what is shown before listing again.
        foreach (Transform child in listRect)
            Destroy(child.gameObject);

        Stages.Clear();

        var names = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
        AddStageFiles(names, Path.Combine(Application.dataPath, "Resources", "Stage"));
        AddStageFiles(names, Application.dataPath);

        foreach (var name in names)
        {
            AddStageToList(name);
        }
    }

    private void AddStageFiles(SortedSet<string> names, string folder)
    {
        if (!Directory.Exists(folder))
            return;
        foreach (var file in Directory.GetFiles(folder, "*" + extension))
        {
            names.Add(Path.GetFileNameWithoutExtension(file));
        }
    }

    private void AddStageToList(string stageName)
    {
        Stages.Add(stageName);

        var obj = Instantiate(stageButtonPrefab, listRect);
        obj.GetComponentInChildren<Text>().text = stageName;

        // A click hands the stage name to StageSelected.
        obj.GetComponent<Button>().onClick.AddListener(() => StageSelected?.Invoke(stageName));

        // A stage without stored solutions, or a file that does not read as a MapInfoVerB (an
        // old-format map), is tinted red.
        MapInfoVerB mapInfo = null;
        try
        {
            mapInfo = new MapSerializer().LoadMapInfo(stageName) as MapInfoVerB;
        }
        catch (InvalidOperationException)
        {
        }
        if (mapInfo == null || mapInfo.SolutionList == null || mapInfo.SolutionList.Count == 0)
        {
            obj.GetComponent<Image>().color = Color.red;
        }
    }
}
