/// <summary>
/// Version of this build in "vXpY" form ("p" stands for the dot); RequestHandler reads it as a number
/// to pick the statistics request (4.2 and later use the school stats).
/// </summary>
public static class GameConstants
{
    public static string game_version = "v" + ReleaseVersion.ReleaseVersions[(int)ReleaseVersion.releaseVersion];
}
