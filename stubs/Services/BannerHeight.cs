// Stand-in for the framework's banner height (the world-space height the ad banner takes at the
// bottom of the screen): no banner is shown here, so it is 0.
public static class BannerHeight
{
    public static float InWorld
    {
        get { return 0f; }
    }
}
