namespace torrelio.ui.mazemilitia
{
    /// <summary>
    /// The slot a weapon takes in the player's set.
    /// </summary>
    public enum WeaponCategory
    {
        None,
        Primary,
        Secondary,
        Melee,
        Explosive
    }
}
