namespace com.ixnenor.mazemilitia
{
    /// <summary>
    /// Private: an invisible room that friends join by invite; Public: a room open to random join.
    /// </summary>
    public enum RoomType
    {
        Private,
        Public
    }
}
