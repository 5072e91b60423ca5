/// <summary>
/// Stages of a multiplayer round in the order they happen. Code compares values with &lt; and &gt;=:
/// every state from AllPlayersDoneGame on counts as over, and from PlayersLeaving on as leaving.
/// </summary>
public enum MultiplayerGameState
{
    MovingFromLobbyToGame,
    GameInitialized,
    WaitingForPlayersInGame,
    GameInProgress,
    AllPlayersDoneGame,
    PlayersLeaving,
    DisconnectedFromPhoton
}
