/// <summary>
/// The released versions of the game, "p" standing for the dot, and the one this build is.
/// </summary>
public static class ReleaseVersion
{
    public enum Release
    {
        v8p2
    }

    public static string[] ReleaseVersions = { "8p2" };

    public static Release releaseVersion = Release.v8p2;
}
