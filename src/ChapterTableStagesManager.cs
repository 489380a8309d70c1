/*
 * Builds a selectable stage list from XML data. The chapter table asset is parsed first. Each
 * entry names a chapter file under Resources, which is loaded along with its prime chapter. Every
 * chapter adds a title label and one button per stage under listRect, while the stage names are
 * recorded in Stages. A click raises StageSelected with the stage name. Stages whose map info has
 * no solutions are tinted red. Awake performs the first build, and RestoreStageList can be called
 * again to rebuild.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

// 챕터 테이블에서 전부 로드해서 버튼을 생성해서 listRect에 나열함
public class ChapterTableStagesManager : MonoBehaviour
{
    public Transform listRect;
    public GameObject chapterTextPrefab;
    public GameObject stageButtonPrefab;
    public TextAsset chapterTable;
    public List<string> Stages = new List<string>();
    public event Action<string> StageSelected;


    private void Awake()
    {
        RestoreStageList();
    }
    public void RestoreStageList()
    {
        //보여주는 부분을 모두 삭제
        foreach (Transform child in listRect)
            Destroy(child.gameObject);
        
        // Clearing Stages alongside the children keeps names matched to buttons, so repeated
        // rebuilds don't duplicate names. Destroy is deferred until the frame ends, so old
        // children linger briefly.
        Stages.Clear();
        // stageTable 로드
        ChapterTableData tableData = LoadChapterTable();

        // 로드한 스키마를 기준으로 XML 파일 읽어서 UI 생성
        foreach (var chapterData in tableData.ChapterList)
        {
            var path = "ChapterData/"+chapterData.chapterName;
            ChapterData chapter = LoadChapter(path);
            AddChapterToList(chapter);

            // Each table entry yields two chapters in order: the named chapter, then the prime
            // chapter whose file name it declares.
            var primePath = "ChapterData/" + chapter.PrimeChapterFileName;
            ChapterData primeChapter = LoadChapter(primePath);
            AddChapterToList(primeChapter);
        }
    }

    // 챕터 테이블을 로드
    private ChapterTableData LoadChapterTable()
    {
        using (var stream = new MemoryStream(chapterTable.bytes))
        using (var reader = XmlReader.Create(stream))
        {
            var serializer = new XmlSerializer(typeof(ChapterTableData));
            return (ChapterTableData)serializer.Deserialize(reader);
        }
    }
    //챕터 로드
    private ChapterData LoadChapter(string path)
    {
        TextAsset file = Resources.Load<TextAsset>(path);
        using (var stream = new MemoryStream(file.bytes))
        using (var reader = XmlReader.Create(stream))
        {
            var serializer = new XmlSerializer(typeof(ChapterData));
            return (ChapterData)serializer.Deserialize(reader);
        }
    }

    // 챕터를 리스트에 추가
    private void AddChapterToList(ChapterData chapter)
    {
        // UI 인스턴스
        var obj = Instantiate(chapterTextPrefab, listRect);
        obj.GetComponent<Text>().text = chapter.ChapterNickname;

        //스테이지 추가
        foreach (var stage in chapter.Stages)
        {
            AddStageToList(stage);
        }
    }
    //스테이지를 리스트에 추가
    private void AddStageToList(StageInData stage)
    {
        Stages.Add(stage.Name);

        //UI 인스턴스
        var obj = Instantiate(stageButtonPrefab, listRect);
        obj.GetComponentInChildren<Text>().text = stage.Name;

        // 스테이지 버튼을 클릭했을 때 이벤트로 콜백 함수 등록
        obj.GetComponent<Button>().onClick.AddListener(() => StageSelected?.Invoke(stage.Name));


        //클리어 여부 확인
        //LoadMapInfo로 맵정보 불러옴
        //SolutionList가 비어있다면 체크
        MapSerializer serializer = new MapSerializer();
        MapInfoVerB mapInfo = serializer.LoadMapInfo(stage.Name) as MapInfoVerB;

        // A null or empty solution list marks the stage red.
        if (mapInfo.SolutionList == null || mapInfo.SolutionList.Count == 0)
        {
            obj.GetComponent<Image>().color = Color.red;
        }
    }
}
