/// <summary>
/// What a round is for, as set from the sprint type sent by the server.
/// </summary>
public enum GameMode
{
    Game,
    Learning,
    PreTest,
    PostTest,
    Test
}
