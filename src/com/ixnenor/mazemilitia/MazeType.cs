namespace com.ixnenor.mazemilitia
{
    /// <summary>
    /// The maps, numbered as the map selection and the quick play map sequence number them. The
    /// name in title case plus "Maze" is the scene name prefix.
    /// </summary>
    public enum MazeType
    {
        canyon = 1,
        desert = 2,
        forest = 3,
        industry = 4,
        snow = 5,
        military = 6,
        arabic = 7,
        warehouse = 8
    }
}
