// The match's Weapons part: the prefabs and scene data it needs, built in code.
public static class Weapons
{
    public static void Register()
    {
    }
}
