// The Lan match: the objects it adds to the main menu, and the scenes it loads, built in code.
public static class Lan
{
    public static void Register()
    {
    }

    public static void MainmenuObjects()
    {
    }
}
