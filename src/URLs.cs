/// <summary>
/// VersionCompare returns 1 when v1 is newer, -1 when v2 is newer, and 0 when they are equal.
/// </summary>
public class URLs
{

  public const string localhostPrefix = "http://localhost:3000";
  public const string stagingPrefix = "https://app.stg.mathgame.example";
  public const string devPrefix = "http://web.dev.mathgame.example";
  public const string productionPrefix = "https://web.mathgame.example";
  public const string buildVersion = "8.2";
  public const string apiVersion = "v5";

  // VersionCompare compares two version numbers, typically of the form
  // v#.# where # is a number and the version number will end with 0p0
  public static int VersionCompare(string v1, string v2)
  {
    // get rid of the v and turn the p into a .
    v1 = v1.Replace("v", string.Empty).Replace("p", ".");
    v2 = v2.Replace("v", string.Empty).Replace("p", ".");

    // Segments compare as whole numbers, not text. "v8p2" becomes "8.2", which is older than
    // "8.10" because 2 < 10.
    int num1 = 0, num2 = 0;
    int i = 0, j = 0;
    // When one version runs out first, its missing segments count as 0, so "8" equals "8.0".
    for (i = 0, j = 0; i < v1.Length || j < v2.Length; i++, j++)
    {
      // If we haven't reached the end of form1
      // find value of current digit/number in form1
      // Keep increasing i while we have not reached '.' in form1
      for (; i < v1.Length && v1[i] != '.'; i++)
        num1 = num1 * 10 + (v1[i] - '0');

      // If we haven't reached the end of v2
      // find value of current digit/number in v2
      // Keep increasing j while we have not reached '.' in v2
      for (; j < v2.Length && v2[j] != '.'; j++)
        num2 = num2 * 10 + (v2[j] - '0');

      // if form1's digit is greater, return 1
      if (num1 > num2)
        return 1;

      // if form2's digit is greater, return -1
      if (num2 > num1)
        return -1;

      // if digits are same, set both values back to zero and
      // continue while loop
      num1 = num2 = 0;
    }

    // both forms have same digit,
    // after for loop, return 0
    return 0;
  }
  // Does not compare the build version because the developers are forcefully updating the photon
  // versioning to build specific builds.  By default the lobby will match the NAH build but will not match the
  // production server because it maintains its own build version.
  public static string photonLobbyVersionNumber = "07.29";
  public static string photonLobbyVersion = string.Empty;
}
