// The prefabs and play scenes that the game loads by name, built in code.
public static class Gameplay
{
    public static void Register()
    {
    }
}
