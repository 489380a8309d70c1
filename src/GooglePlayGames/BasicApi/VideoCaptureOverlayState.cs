/*
 * Lists overlay states. Unknown is -1 and no member is 0, so the default names no state.
 */
namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Video capture overlay state.
    /// </summary>
    public enum VideoCaptureOverlayState
    {
        Unknown = -1,
        Shown = 1,
        Started = 2,
        Stopped = 3,
        Dismissed = 4
    }
}
