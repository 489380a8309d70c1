/// <summary>
/// Holds the Play Games identifiers for the achievements and one leaderboard as string constants,
/// so callers refer to them by name instead of repeating raw text. Because each value is const, it
/// is copied into callers when they compile, and a changed ID takes effect only after those callers
/// are rebuilt.
/// </summary>
public static class GPGSIds
{
    public const string achievement_misdelivery = "YOUR_ACHIEVEMENT_MISDELIVERY_ID";
    public const string achievement_first_chapter = "YOUR_ACHIEVEMENT_FIRST_CHAPTER_ID";
    public const string achievement_first_prime_chapter = "YOUR_ACHIEVEMENT_FIRST_PRIME_CHAPTER_ID";
    public const string leaderboard_pioneer = "YOUR_LEADERBOARD_PIONEER_ID";
    public const string achievement_culdesac = "YOUR_ACHIEVEMENT_CULDESAC_ID";
    public const string achievement_test = "YOUR_ACHIEVEMENT_TEST_ID";
    public const string achievement_second_chapter = "YOUR_ACHIEVEMENT_SECOND_CHAPTER_ID";
    public const string achievement_third_chapter = "YOUR_ACHIEVEMENT_THIRD_CHAPTER_ID";
    public const string achievement_fourth_chapter = "YOUR_ACHIEVEMENT_FOURTH_CHAPTER_ID";
    public const string achievement_fifth_chapter = "YOUR_ACHIEVEMENT_FIFTH_CHAPTER_ID";
    public const string achievement_77_stages = "YOUR_ACHIEVEMENT_77_STAGES_ID";
    public const string achievement_3prime_chapters = "YOUR_ACHIEVEMENT_3PRIME_CHAPTERS_ID";
    public const string achievement_5prime_chapters = "YOUR_ACHIEVEMENT_5PRIME_CHAPTERS_ID";
}
