// The map editor scene ("MapGenerate"): MapEditorManager with its mode and tool buttons, the
// stage list tabs, the stage checker and the solver.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static void BuildEditor()
        {
            Camera();
            Add<AudioManager>("AudioManager");
            var canvas = Add<Canvas>("MainCanvas", typeof(RectTransform));
            var editor = Add<MapEditorManager>("MapEditorManager");
            editor.MainCanvas = canvas;
            editor.WaterUI = Resources.Load<WaterUI>("Prefab/WaterUI");
            editor.IngameObjectsParent = new GameObject("IngameObjects").transform;
            editor.FileName = Add<InputField>("FileName");
            editor.StageName = Add<InputField>("StageName");
            editor.SolutionImage = Add<Image>("SolutionImage");
            editor.selectTileObjOne = new GameObject("selectTileObjOne");
            editor.selectTileObjTwo = new GameObject("selectTileObjTwo");

            // Mode buttons, then the tools.
            On(Add<Button>("source"), editor.SetToSource);
            On(Add<Button>("dest"), editor.SetToDest);
            On(Add<Button>("bigHouse"), editor.SetToBigHouse);
            On(Add<Button>("boiler"), editor.SetToBoiler);
            On(Add<Button>("tunnel"), editor.SetTunnel);
            On(Add<Button>("curve"), editor.SetHarryPotter);
            On(Add<Button>("ice"), editor.SetIce);
            On(Add<Button>("trampoline"), editor.SetTrampoline);
            On(Add<Button>("obstacle"), editor.SetObstacle);
            On(Add<Button>("rotate"), editor.SetRotate);
            On(Add<Button>("remove"), editor.SetToRemove);
            On(Add<Button>("start"), editor.SetToStart);
            On(Add<Button>("end"), editor.SetToEnd);
            On(Add<Button>("tile"), editor.SetToTile);
            On(Add<Button>("upWidth"), editor.UpWidth);
            On(Add<Button>("downWidth"), editor.DownWidth);
            On(Add<Button>("upHeight"), editor.UpHeight);
            On(Add<Button>("downHeight"), editor.DownHeight);
            On(Add<Button>("turnRight"), editor.TurnRight);
            On(Add<Button>("removeAll"), editor.InvokeRemoveAll);
            On(Add<Button>("save"), editor.SaveStage);
            On(Add<Button>("load"), editor.LoadStage);
            On(Add<Button>("startGame"), editor.StartGame);
            On(Add<Button>("checkSolutions"), editor.CheckChapterTableSolutions);
            On(Add<Button>("checkAllStages"), editor.CheckAllStagesValid);
            var popup = Add<Image>("RealSavePopup");
            editor.RealSavePopup = popup.gameObject;
            On(Child<Button>(popup, "realSave"), editor.RealSaveStage);
            On(Child<Button>(popup, "closePopup"), editor.ClosePopup);

            // The stage lists: a label prefab per chapter and a button prefab per stage.
            var label = new GameObject("chapterText");
            label.AddComponent<Text>();
            Engine.MakePrefab(label);
            var stageButton = new GameObject("stageButton");
            stageButton.AddComponent<Image>();
            stageButton.AddComponent<Button>();
            new GameObject("label").AddComponent<Text>().transform.SetParent(stageButton.transform);
            Engine.MakePrefab(stageButton);

            var tab = Add<StageListTab>("StageListTab");
            tab.chapterTable = Child<Transform>(tab, "chapterTable").gameObject;
            tab.all = Child<Transform>(tab, "all").gameObject;
            var chapters = tab.chapterManager = editor.chapterTableStagesManager = Child<ChapterTableStagesManager>(tab.chapterTable.transform, "chapterStages");
            chapters.listRect = chapters.transform;
            chapters.chapterTextPrefab = label;
            chapters.stageButtonPrefab = stageButton;
            chapters.chapterTable = Resources.Load<TextAsset>("ChapterTableData/ChapterTable_Final");
            var all = tab.allManager = editor.allStagesManager = Child<AllStagesManager>(tab.all.transform, "allStages");
            all.listRect = all.transform;
            all.stageButtonPrefab = stageButton;
            tab.chapterTableButton = Add<Button>("chapterTab");
            tab.allButton = Add<Button>("allTab");
            On(tab.chapterTableButton, tab.OnChapterTableSelected);
            On(tab.allButton, tab.OnAllSelected);

            Add<StageValidChecker>("StageValidChecker");
            Add<GameSolver>("GameSolver");
            FillScene();
        }

        /// <summary>Called by Install: what the prefabs of the board's objects hold, as the game's
        /// do: the switch is a road (MapGenerator loads it as a RoadTileBehaviour) and the obstacle
        /// models carry their behaviour.</summary>
        static void ObjectPrefabs()
        {
            Carry<RoadTileBehaviour>(Resources.Load<GameObject>("Prefab/switchTile"));
            Carry<TileObjectsBehaviour.IceRoadBehaviour>(ResourceHolder.GetModelResourceObject(ModelResourceType.IceRoad));
            for (int i = 1; i <= ResourceHolder.ObstacleCount; i++)
            {
                Carry<ObstacleBehaviour>(ResourceHolder.GetModelResourceObject(ResourceHolder.GetObstacleType(i)));
            }
        }

        static void Carry<T>(GameObject prefab) where T : Component
        {
            if (prefab.GetComponent<T>() == null)
            {
                prefab.AddComponent<T>();
                Fill(prefab);
            }
        }
    }
}
