/// <summary>
/// Build profile: cheats are off in release builds.
/// </summary>
public static class Profile
{
	public static bool IsEnableCheat
	{
		get { return false; }
	}
}
