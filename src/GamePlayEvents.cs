/*
 * Static wrappers that send gameplay data out: events, screen views and user properties to
 * Firebase Analytics, a score to GPGSManager, and achievement progress through Unity's Social API.
 * Stage events carry the chapter name and a one-based stage number in one string parameter. A
 * caller passes the zero-based index, so stage 0 of chapter "forest" is logged as "forest/1".
 * Achievements are reported only when the local user is signed in.
 */
using Firebase.Analytics;
using UnityEngine;

public static class GamePlayEvents
{

    public enum eScreen
    {
        Title,
        Lobby,
        Stage,
        PrimeStage
    }
    public static void LobbyChapter(string chapterName)
    {
        // Unlike the stage events, this one sends its value under a named chapter_name parameter.
        FirebaseAnalytics.LogEvent("lobby_chapter", new Parameter[] { new Parameter("chapter_name", chapterName) });
    }
    public static void LobbyStage(string chapterName, int stage)
    {
        FirebaseAnalytics.LogEvent("lobby_stage", "param1", string.Format("{0}/{1}", chapterName, stage + 1));
    }
    public static void StageGiveup(string chapterName, int stage)
    {
        FirebaseAnalytics.LogEvent("stage_giveup", "param1", string.Format("{0}/{1}", chapterName, stage+1));
    }
    public static void StageComplete(string chapterName, int stage)
    {
        FirebaseAnalytics.LogEvent("stage_complete", "param1", string.Format("{0}/{1}", chapterName, stage+1));

    }
    public static void ResetPlay(string chapterName, int stage)
    {
        FirebaseAnalytics.LogEvent("stage_reset", "param1", string.Format("{0}/{1}", chapterName, stage + 1));

    }
    public static void HintPlay(string chapterName, int stage, bool used)
    {
        // The flag text is appended with no separator, so a used hint on stage index 2 of "forest"
        // logs "forest/3use".
        FirebaseAnalytics.LogEvent("stage_hint", "param1", string.Format("{0}/{1}{2}", chapterName, stage+1, used ? "use" : "failed"));

    }
    public static void StageFaster(string chapterName, int stage, bool enabled)
    {
        // Same pattern as the hint event: "forest/1able" or "forest/1disable".
        FirebaseAnalytics.LogEvent("stage_faster", "param1", string.Format("{0}/{1}{2}",chapterName,stage + 1, enabled ? "able" : "disable"));

    }
    public static void StageStop(string chapterName, int stage)
    {
        FirebaseAnalytics.LogEvent("stage_stop", "param1", string.Format("{0}/{1}", chapterName, stage+1));
    }
    public static void StagePlay(string chapterName, int stage)
    {
        FirebaseAnalytics.LogEvent("stage_play", "param1", string.Format("{0}/{1}", chapterName, stage+1));

    }
    public static void ScreenView(eScreen screen, string chapter = "", int stage = 0)
    {
        // Stage and prime stage screens are both named by chapter and one-based stage and are told
        // apart by screen class; with the default arguments the name is "/1".
        switch (screen) {
            case eScreen.Title:
                FirebaseAnalytics.SetCurrentScreen("title", "title");
                break;

            case eScreen.Lobby:
                FirebaseAnalytics.SetCurrentScreen("lobby", "lobby");
                break;
            case eScreen.Stage:
                FirebaseAnalytics.SetCurrentScreen(string.Format("{0}/{1}", chapter, stage+1), "stage");
                break;
            case eScreen.PrimeStage:

                FirebaseAnalytics.SetCurrentScreen(string.Format("{0}/{1}", chapter, stage+1), "prime_stage");
                break;
            default:
                break;
        }
    }
    public static void PrimeNeverPlayed(int primeChapter, bool never)
    {
        // The chapter index becomes a letter counted from 'A', so primeChapter 2 sets
        // "primeC_never_played" to "True" or "False".
        FirebaseAnalytics.SetUserProperty(string.Format("prime{0}_never_played", (char)('A' + primeChapter)), never.ToString());
    }
    public static void PrimeCleared(int primeChapter, int cleared)
    {
        // Same letter scheme as above, with the cleared count as the text value.
        FirebaseAnalytics.SetUserProperty(string.Format("prime{0}_cleared", (char)('A' + primeChapter)), cleared.ToString());
    }
    /// <summary>
    /// Unlike the other methods, this sends the count to GPGSManager's PostScore rather than to
    /// Firebase.
    /// </summary>
    public static void TotalStageCleared(int stages)
    {
        //score 
        SoldeFen.GPGSManager.Instance.PostScore(stages);
    }

    public enum eAchievement
    {
        FirstStage,
        FirstChapter,
        SecondChapter,
        ThirdChapter,
        FourthChapter,
        FifthChapter,
        FirstPrimeChapter,
        Cul_de_sac,
        Misdelivery,
        Stages_77,
        ThreePrimeChapters,
        FivePrimeChapters
    }

    public static void ReportAchievement(eAchievement achievement, float progress =0f)
    {
        // Signed-out users get nothing sent and no log line.
        if (!Social.localUser.authenticated)
        {
            return;
        }
        UnityEngine.Debug.Log(string.Format("ReportAchievement {0} {1}",achievement, progress));

        // One-time achievements are reported at 100, which completes them outright. The two prime
        // chapter counts pass the caller's progress instead, a value Social.ReportProgress takes
        // as a percentage.
        switch (achievement)
        {
            case eAchievement.FirstStage:
                //첫 스테이지 성공
                Social.ReportProgress("ACHIEVEMENT_ID_FIRST_STAGE", 100.0f, null);
                break;
            case eAchievement.FirstChapter:
                //첫 챕터 클리어
                Social.ReportProgress("ACHIEVEMENT_ID_FIRST_CHAPTER", 100.0f, null);
                break;
            case eAchievement.SecondChapter:
                //두번째 챕터 클리어
                Social.ReportProgress("ACHIEVEMENT_ID_SECOND_CHAPTER", 100.0f, null);
                break;
            case eAchievement.ThirdChapter:
                //세번째 챕터 클리어
                Social.ReportProgress("ACHIEVEMENT_ID_THIRD_CHAPTER", 100.0f, null);
                break;
            case eAchievement.FourthChapter:
                //네번째 챕터 클리어
                Social.ReportProgress("ACHIEVEMENT_ID_FOURTH_CHAPTER", 100.0f, null);
                break;
            case eAchievement.FifthChapter:
                //다섯번째 챕터 클리어
                Social.ReportProgress("ACHIEVEMENT_ID_FIFTH_CHAPTER", 100.0f, null);
                break;
            case eAchievement.FirstPrimeChapter:
                //첫 프라임 챕터 입장
                Social.ReportProgress("ACHIEVEMENT_ID_FIRST_PRIME_CHAPTER", 100.0f, null);
                break;

            case eAchievement.Cul_de_sac:
                Social.ReportProgress("ACHIEVEMENT_ID_CUL_DE_SAC", 100.0f, null);

                break;

            case eAchievement.Misdelivery:
                Social.ReportProgress("ACHIEVEMENT_ID_MISDELIVERY", 100.0f, null);

                break;
            case eAchievement.Stages_77:
                Social.ReportProgress("ACHIEVEMENT_ID_STAGES_77", 100.0f, null);

                break;
            case eAchievement.ThreePrimeChapters:
                //3프라임 챕터 탈출
                Social.ReportProgress("ACHIEVEMENT_ID_THREE_PRIME_CHAPTERS", progress, null);

                break;
            case eAchievement.FivePrimeChapters:
                //5프라임 챕터 탈출

                Social.ReportProgress("ACHIEVEMENT_ID_FIVE_PRIME_CHAPTERS", progress, null);
                break;
        }
    }
    public static void StageCleared(bool firstTime, string chapterName, int stage, bool isPrime)
    {
    }
}
