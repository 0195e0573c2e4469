// The shop and achievements of the main menu: the scene data they need, built in code.
public static class Shop
{
    public static void MainmenuObjects()
    {
    }
}
