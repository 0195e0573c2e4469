namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// How the game camera looks at the local player (CameraManager.cameraMode).
    /// </summary>
    public enum CameraMode
    {
        FPS,
        ThirdPerson,
        TopView,
        Player,
        TopRomDownCamera
    }
}
