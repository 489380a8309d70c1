// Test helper: a fresh game on the host's own scenes, with its own PlayerPrefs folder.
using System.IO;
using System.Reflection;
using Host;
using UnityEngine;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class Game
    {
        public readonly StringWriter Output = new StringWriter();
        public readonly Commands Commands;

        /// <summary>Resets the engine and the game's static state; keep = the same saved progress.</summary>
        public Game(string scene = "LobbyScene", string saveFolder = null)
        {
            Engine.Reset();
            Engine.ThrowOnError = true;
            Engine.Seed(1);
            Engine.PersistentDataPath = saveFolder ?? Directory.CreateTempSubdirectory("game-test").FullName;
            GlobalVariables.PlayerInfo = null;
            GlobalVariables.PlayerInfoLoaded = false;
            GlobalVariables.SpeedMode = GlobalVariables.TruckSpeedMode.Slow;
            GlobalVariables.CurrentGameMode = GlobalVariables.GameMode.RealGame;
            GlobalVariables.TutorialInitiated = false;
            GlobalVariables.SelectedChapterName = "";
            GlobalVariables.StageIndex = -1;
            UserDataManager.ClearCache();
            // As at a new start of the program: no cached art or loaded tables from an earlier game.
            ((System.Collections.IDictionary)typeof(ResourceHolder).GetField("holdedResource", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
            typeof(ChapterDataHolder).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            GlobalVariables.TutorialExists = null;
            GlobalVariables.OuterPrefabExists = null;
            Scenes.Install();
            Commands = new Commands(Output);
            if (scene != null)
            {
                Commands.Start(scene);
            }
        }

        public string SaveFolder => Engine.PersistentDataPath;

        /// <summary>Runs typed commands, one a line, and returns what they printed.</summary>
        public string Run(params string[] lines)
        {
            Output.GetStringBuilder().Clear();
            foreach (var line in lines)
            {
                Commands.Run(line);
            }
            Assert.False(Output.ToString().Contains("error:"), Output.ToString());
            return Output.ToString();
        }

        /// <summary>Opens the first stage of the first chapter from the lobby and waits for it to settle.</summary>
        public string OpenFirstStage() => Run("click main1.stage1", "wait 3");

        public void Quit() => Commands.Quit();
    }
}
