/// <summary>
/// The puzzle series a package or screen belongs to. BRIDGE is the series whose packages and
/// group ids say "jump".
/// </summary>
public enum PUZZLE_MODE
{
    CLASSIC,
    BRANCH,
    BRIDGE,
}
