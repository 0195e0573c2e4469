namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// A per-player script with a network twin: whether it drives an AI player, and whether it
    /// belongs to the local player.
    /// </summary>
    public interface IPlayerParticipant
    {
        bool IsAI { get; set; }

        bool IsLocalPlayer();
    }
}
