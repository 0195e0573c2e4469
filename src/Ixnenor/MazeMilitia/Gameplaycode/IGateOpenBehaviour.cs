namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// How a gate opens and closes again.
    /// </summary>
    public interface IGateOpenBehaviour
    {
        void OpenGate(GateController gateController);
        void ResetGate(GateController gateController);
    }
}
