/// <summary>
/// Identifies one of the two players, first or second.
/// </summary>
public enum PlayerNumber
{
    P1,
    P2
}
