/*
 * Lists capture modes. Unknown is -1, so the zero default is File.
 */
namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Video capture mode.
    /// </summary>
    public enum VideoCaptureMode
    {
        Unknown = -1,
        File = 0,
        Stream = 1,
    }
}
