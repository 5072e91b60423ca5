/// <summary>
/// Why the local player leaves a multiplayer round.
/// </summary>
public enum LeavingReason
{
    Error,
    GameOver,
    KickedOut,
    Logout,
    MainMenu,
    OthersQuit,
    PlayersNoShow
}
