/*
 * Lists data sources. ReadCacheOrNetwork is 0 and therefore the default.
 */
namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadCacheOrNetwork = 0,
        ReadNetworkOnly
    }
}
