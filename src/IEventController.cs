using UnityEngine;

/// <summary>
/// What the shared game pieces (timer, math, questions, pause and post-game menus) call on the event
/// controller of the current game, found on the object tagged "EventController". The HUD buttons
/// send the typed digits, pause and learning-card navigation through it as well.
/// </summary>
public interface IEventController
{
    void UpdateCountdownDisplay(string text);
    void InitialCountdownOver();
    void TimeUpdated(string formattedTime);
    bool CanChangeTime();
    void QuestionStarted();
    void QuestionRight();
    void QuestionWrong();
    void DisplayMathProblemResults(int points, Attempt attempt);
    void TotalCreditsUpdated(int points);
    void EarnCreditsFromObject(GameObject obj, int weight);
    void SetCurrentMathObject(GameObject currentMathObject);
    void StreakSet();
    void LittleObjectBeatPlayer();
    void BigObjectBeatPlayer();
    void GameEnding();
    void GameOver();
    bool IsGameOver();
    void NextRoundPressed();
    void NumberEntered(int number);
    void Pause();
    void UnPause();
    void MainMenuPressed();
    void LogoutPressed();
    void LearningNextTouched();
    void LearningBackTouched();
    void PrepareToChangeScenes();
}
