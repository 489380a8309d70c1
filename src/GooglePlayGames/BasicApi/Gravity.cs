/*
 * Lists screen gravity values. The numbers are explicit and non-sequential, so each member must
 * keep its number.
 */
namespace GooglePlayGames.BasicApi
{
    ///
    /// Platform dependent screen gravity. This values should match Android platform
    /// gravity constants.
    ///
    public enum Gravity
    {
        TOP = 48,
        BOTTOM = 80,
        LEFT = 3,
        RIGHT = 5,
        CENTER_HORIZONTAL = 1,
    }
}
