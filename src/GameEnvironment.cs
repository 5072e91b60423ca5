/// <summary>
/// Where the game runs and which server it talks to. The name is sent to the server with error reports.
/// </summary>
public enum GameEnvironment
{
    None,
    Unity,
    BrowserLocalhost,
    BrowserDev,
    BrowserStaging,
    Browser,
    IOS
}
