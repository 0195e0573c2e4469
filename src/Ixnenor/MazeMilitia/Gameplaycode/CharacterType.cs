namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// Which view a weapon script serves: the first-person arms or the third-person character.
    /// </summary>
    public enum CharacterType
    {
        FPS,
        ThirdPerson
    }
}
