// The match's Sync part: the prefabs and scene data it needs, built in code.
public static class Sync
{
    public static void Register()
    {
    }
}
