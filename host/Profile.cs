// The main menu's Profile part: the scene data it needs, built in code.
public static class Profile
{
    public static void MainmenuObjects()
    {
    }
}
