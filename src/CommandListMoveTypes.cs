/// <summary>
/// Names four move categories: universal attacks, command normals, special moves, supers.
/// </summary>
public enum CommandListMoveTypes
{
    UniversalAttack,
    CommandNormal,
    SpecialMove,
    Super
}
