namespace Ixnenor.MazeMilitia.Gameplaycode
{
    /// <summary>
    /// Tells which part of a character a hit collider is, from its tag, and whether hits there hurt.
    /// Number 0 is the body; the other numbers are worn accessories.
    /// </summary>
    public static class AccessoryInformation
    {
        // Tag of each accessory collider by accessory number, and whether a hit on it does damage.
        // A collider tagged Shield (the shield weapon) takes the hit without hurting its bearer.
        private static readonly string[] accessoryTags = { null, "Shield" };
        private static readonly bool[] damageApplicable = { true, false };

        public static int GetAccesoryNo(string colliderTag)
        {
            for (int i = 1; i < accessoryTags.Length; i++)
            {
                if (accessoryTags[i] == colliderTag)
                {
                    return i;
                }
            }
            return 0;
        }

        public static bool IsDamageApplicable(int accessoryNo)
        {
            if (accessoryNo < 0 || accessoryNo >= damageApplicable.Length)
            {
                return true;
            }
            return damageApplicable[accessoryNo];
        }
    }
}
