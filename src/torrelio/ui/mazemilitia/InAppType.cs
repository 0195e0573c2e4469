namespace torrelio.ui.mazemilitia
{
    /// <summary>
    /// The in-app currency packs, by price (see InAppPurchaseItem and IAPurchaser).
    /// </summary>
    public enum InAppType
    {
        OneDoller,
        TwoDoller,
        FiveDoller,
        TenDoller,
        TwentyDoller,
        FourtyDoller,
        EightyDoller,
        HundredDoller
    }
}
