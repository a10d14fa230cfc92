using UnityEngine;

/// <summary>
/// A full-screen curtain between scenes: FadeOut darkens it to alpha, FadeIn clears it.
/// </summary>
public static class GUISceneFader
{
	public static float Alpha { get; private set; }

	public static void FadeOut(float time, float alpha)
	{
		Alpha = alpha;
	}

	public static void FadeIn(float time)
	{
		Alpha = 0f;
	}
}
