/// <summary>
/// Lists five attack kinds: mid, low, high, grab and unblockable.
/// </summary>
public enum AttackType
{
    Mid,
    Low,
    High,
    Grab,
    Unblockable
}
