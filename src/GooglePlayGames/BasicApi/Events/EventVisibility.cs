/*
 * Lists event visibility values. Hidden is 1, so Revealed is implicitly 2.
 */
namespace GooglePlayGames.BasicApi.Events
{
    public enum EventVisibility
    {
        Hidden = 1,
        Revealed
    }
}
