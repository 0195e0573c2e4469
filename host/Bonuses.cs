// The main menu's Bonuses part: the scene data it needs, built in code.
public static class Bonuses
{
    public static void MainmenuObjects()
    {
    }
}
