/// <summary>
/// Serializable store entry; two entries are equal when their StoreSpecificProductID values match,
/// whatever their cash or gold.
/// </summary>
[System.Serializable]
public struct Store : System.IEquatable<Store>
{

    public string StoreSpecificProductID;
    public int cash, gold;

    public bool Equals(Store other)
    {
        return other.StoreSpecificProductID == StoreSpecificProductID;
    }
}
