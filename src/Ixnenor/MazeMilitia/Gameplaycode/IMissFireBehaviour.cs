namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// What a launcher weapon does when it misfires.
    /// </summary>
    public interface IMissFireBehaviour
    {
    }
}
