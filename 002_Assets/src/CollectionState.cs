/// <summary>
/// A hit item in the collection window: never hit yet, hit and not looked at yet, or known.
/// </summary>
public enum CollectionState
{
    /// <summary>
    /// Declared first, so it is the value (0) of a field never set.
    /// </summary>
    NotOwnedWithCondition,
    NewOwned,
    Owned,
}
