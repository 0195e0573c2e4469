// The main menu's Social part: the scene data it needs, built in code.
public static class Social
{
    public static void MainmenuObjects()
    {
    }
}
