/// <summary>
/// The steps of the Facebook connect popup: asking to connect, connected, asking to log out, logged out.
/// </summary>
public enum FacebookConnectState
{
    LOGIN_STEP1,
    LOGIN_STEP2,
    LOGOUT_STEP1,
    LOGOUT_STEP2,
}
