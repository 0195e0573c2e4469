// The match's Hud part: the prefabs and scene data it needs, built in code.
public static class Hud
{
    public static void Register()
    {
    }
}
