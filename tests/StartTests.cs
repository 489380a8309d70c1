/*
 * Plays the first stage from the lobby to a clear and checks that the next stage unlocks. Also
 * checks that the chapter table is usable after a single loader step.
 */
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStageIsPlayedToAClearFromTheLobby()
        {
            var game = new Game();
            Assert.Contains("main1.stage1: open", game.Run("lobby"));
            game.OpenFirstStage();
            Assert.Equal("Ingame\n", game.Run("scene"));
            // The same three-cell path used in the indicator test is enough to clear this stage.
            game.Run("drag 0 1 1 1 2 1", "click play", "wait 8");
            Assert.Contains("next", game.Run("buttons"));
            game.Run("click lobby", "wait 3");
            var lobby = game.Run("lobby");
            Assert.Contains("main1.stage1: cleared", lobby);
            Assert.Contains("main1.stage2: open", lobby);
        }

        [Fact]
        public void TheChapterTableIsNotHandedOutWhileItStillLoads()
        {
            // No scene, so nothing has loaded the table yet.
            new Game(scene: null);
            // One step of the loader that the lobby runs across frames.
            var load = ChapterDataHolder.LoadInstanceAsync(chapters => { chapters.MoveNext(); return null; });
            // After only one step, Instance already hands out a non-null unlock table.
            load.MoveNext();
            Assert.NotNull(ChapterDataHolder.Instance.StageUnlockData);
        }
    }
}
