/*
 * Checks how a cloud copy of player data merges into local progress, and how UserDataManager
 * caches values, calls listeners and keeps its id. Each test builds a fresh Game, so static state
 * and the PlayerPrefs folder start empty. A cloud value is made by writing JSON through
 * SecurityPlayerPrefs and reading back the raw PlayerPrefs string. It is then handed to
 * MergeEncryptDataAndSave under a PlayerData field name, and the merged fields are read directly.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The rules that kept progress rests on: cloud merges and UserDataManager.</summary>
    public class InStageRuleTests
    {
        /// <summary>The stored (encrypted) form of a value, as the cloud copy keeps it.</summary>
        static string Encrypted(object value)
        {
            // The scratch key cloudValue is written through SecurityPlayerPrefs, so the raw string
            // read back on the next line is in the form SecurityPlayerPrefs stores. That string is
            // what the merge receives as the cloud value.
            SecurityPlayerPrefs.SetString("cloudValue", JsonConvert.SerializeObject(value));
            return PlayerPrefs.GetString("cloudValue");
        }

        [Fact]
        public void CloudClearsOnlyAddToLocalChaptersAndNeverTurnAClearOff()
        {
            new Game();
            var player = GlobalVariables.PlayerInfo;
            // Local is false, true, false and cloud is true, false. The expected result is true,
            // true, false: a clear from either side wins on the shared length, and the third local
            // entry is kept. Unknown has no local entry, so it must not be added.
            player.stageClear["Chapter1"] = new List<bool> { false, true, false };
            player.MergeEncryptDataAndSave(nameof(PlayerData.stageClear), Encrypted(new Dictionary<string, List<bool>>
            {
                { "Chapter1", new List<bool> { true, false } },
                { "Unknown", new List<bool> { true } },
            }));
            Assert.Equal(new[] { true, true, false }, player.stageClear["Chapter1"]);
            Assert.False(player.stageClear.ContainsKey("Unknown"));
        }

        [Fact]
        public void CloudLocksTakeTheHigherIndexAndAChapterMissingThereStaysLocked()
        {
            new Game();
            var player = GlobalVariables.PlayerInfo;
            // Cloud gives Chapter1 index 2 and the merge keeps it. Chapter2 is absent from the
            // cloud and must still read -1.
            player.MergeEncryptDataAndSave(nameof(PlayerData.chapterStageLockIndexes), Encrypted(new Dictionary<string, int> { { "Chapter1", 2 } }));
            Assert.Equal(2, player.chapterStageLockIndexes["Chapter1"]);
            Assert.Equal(-1, player.chapterStageLockIndexes["Chapter2"]);
        }

        [Fact]
        public void CloudSolutionsFillOnlyStagesWithoutALocalOneAndOtherKeysAreIgnored()
        {
            new Game();
            var player = GlobalVariables.PlayerInfo;
            // stage1_1 already has a local road at x 0, so the cloud's x 5 for it must lose.
            // stage1_2 has nothing locally and takes the cloud's x 1.
            player.SetUserStageSolution("stage1_1", new List<RoadData> { new RoadData(0, 1) });
            player.MergeEncryptDataAndSave(nameof(PlayerData.stageUserSolution), Encrypted(new Dictionary<string, UserSolutionData>
            {
                { "stage1_1", new UserSolutionData { RoadDatas = new List<RoadData> { new RoadData(5, 5) } } },
                { "stage1_2", new UserSolutionData { RoadDatas = new List<RoadData> { new RoadData(1, 0) } } },
            }));
            Assert.Equal(0, player.stageUserSolution["stage1_1"].RoadDatas[0].x);
            Assert.Equal(1, player.stageUserSolution["stage1_2"].RoadDatas[0].x);

            // The merge does not apply a cloud value for the item field: 99 hints are offered, but
            // the count stays at a fresh player's 3.
            player.MergeEncryptDataAndSave(nameof(PlayerData.playerItemDic), Encrypted(new Dictionary<PlayerItem, int> { { PlayerItem.Hint, 99 } }));
            Assert.Equal(3, player.GetItem(PlayerItem.Hint));
        }

        [Fact]
        public void UserDataManagerCachesValuesCallsListenersAndKeepsItsUniqueId()
        {
            // With scene null, Commands.Start is skipped and no scene is loaded, so only the reset
            // statics and the empty save folder are in play.
            new Game(scene: null);
            UserDataManager.Reset();
            var heard = new List<object>();
            int typed = 0;
            // Both handlers hang on one key. The single SetInt must reach the untyped handler
            // once, as a boxed 7, and the typed handler as the int 7.
            UserDataManager.AddValueChangedHandler("coins", v => heard.Add(v));
            UserDataManager.AddIntValueChangedHandler("coins", v => typed = v);
            UserDataManager.SetInt("coins", 7);
            Assert.Equal(new object[] { 7 }, heard);
            Assert.Equal(7, typed);

            // A value written behind the cache is seen only after Invalidate.
            SecurityPlayerPrefs.SetInt("coins", 9);
            Assert.Equal(7, UserDataManager.GetInt("coins"));
            UserDataManager.Invalidate("coins");
            Assert.Equal(9, UserDataManager.GetInt("coins"));
            // 1L << 40 is 1,099,511,627,776, past int's range. After ClearCache the value has to
            // come back from storage intact.
            UserDataManager.SetLong("big", 1L << 40);
            UserDataManager.ClearCache();
            Assert.Equal(1L << 40, UserDataManager.GetLong("big"));

            // After 40 minutes of play, the play time in microseconds is past int's range.
            Engine.Frame(40 * 60f);
            // 40 × 60 = 2,400 seconds, which is 2.4 × 10^9 microseconds, above int.MaxValue
            // (2,147,483,647). The id read at that point must match the one reread after
            // ClearCache, and it must begin with the system language's name.
            var id = UserDataManager.GetUniqueID();
            UserDataManager.ClearCache();
            Assert.Equal(id, UserDataManager.GetUniqueID());
            Assert.StartsWith(Application.systemLanguage.ToString(), id);
        }
    }
}
