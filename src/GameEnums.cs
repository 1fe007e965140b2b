/// <summary>
/// Enumerations shared across game code: spline and walker modes, themes, control and input modes,
/// menus, notification permission states and obstacle kinds.
/// </summary>
public enum BezierControlPointMode
{
    Free,
    Aligned,
    Mirrored
}

public enum ColorTheme
{
    PASTEL,
    GRAM
}

public enum ControlMode
{
    /// <summary>
    /// Values start at 1, so a ControlMode left at 0 matches neither member.
    /// </summary>
    simple = 1,
    touch = 2
}

public enum InputMethod
{
    KeyboardInput,
    MouseInput,
    TouchInput
}

public enum Menus
{
    MAIN,
    INGAME,
    GAMEOVER
}

public enum OSNotificationPermission
{
    NotDetermined,
    Denied,
    Authorized
}

public enum ObstacleType
{
    LET_GO,
    HOLDER
}

public enum SplineWalkerMode
{
    Once,
    Loop,
    PingPong
}
