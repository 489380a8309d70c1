// Test helper: a fresh game on the host's own scenes, with its own PlayerPrefs folder.
using System.IO;
using Host;
using UnityEngine;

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
            UserDataManager.ClearCache();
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
            return Output.ToString();
        }

        /// <summary>Opens the first stage of the first chapter from the lobby and waits for it to settle.</summary>
        public string OpenFirstStage() => Run("click main1.stage1", "wait 3");

        public void Quit() => Commands.Quit();
    }
}
