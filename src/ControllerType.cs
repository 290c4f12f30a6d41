/// <summary>
/// Distinguishes the two input device kinds, keyboard and gamepad.
/// </summary>
public enum ControllerType
{
    Keyboard,
    Gamepad   
}
