/*
 * Supplies the player-facing text for walkthrough steps, level welcomes, tests, minigame banners
 * and multiplayer announcements as static string methods. Most methods look up a translation in
 * LocalizationManager.Instance. The Defender, Platform and Racer methods return fixed literals
 * instead. Methods that take arguments fetch a template and swap numbered markers such as $1 and
 * $2 for those arguments. Nothing is cached, so each call repeats the lookup.
 */
using System;

public class Copy
{
  /// <summary>
  /// In these lookup-only methods the key string is written to match the method name. The name
  /// itself is never used, so renaming a method leaves its key unchanged.
  /// </summary>
  public static string WalkthroughMission()
  {
    return LocalizationManager.Instance.GetCurrentTranslation("WalkthroughMission");
  }

  public static string WalkthroughAgent()
  {
    return LocalizationManager.Instance.GetCurrentTranslation("WalkthroughAgent");
  }

  public static string WalkthroughProgress()
  {
    return LocalizationManager.Instance.GetCurrentTranslation("WalkthroughProgress");
  }

  public static string Intro()
  {
    return LocalizationManager.Instance.GetCurrentTranslation("Intro");
  }

  public static string AdditionLevel2Welcome()
  {
    return LocalizationManager.Instance.GetCurrentTranslation("AdditionLevel2Welcome");
  }

  public static string AdditionLevel3Welcome()
  {
    return LocalizationManager.Instance.GetCurrentTranslation("AdditionLevel3Welcome");
  }

  public static string SubtractionLevel1Welcome()
  {
    return LocalizationManager.Instance.GetCurrentTranslation("SubtractionLevel1Welcome");
  }

  public static string SubtractionLevel2Welcome()
  {
    return LocalizationManager.Instance.GetCurrentTranslation("SubtractionLevel2Welcome");
  }

  public static string SubtractionLevel3Welcome()
  {
    return LocalizationManager.Instance.GetCurrentTranslation("SubtractionLevel3Welcome");
  }

  public static string MultiplicationLevel1Welcome()
  {
    return LocalizationManager.Instance.GetCurrentTranslation("MultiplicationLevel1Welcome");
  }

  public static string MultiplicationLevel2Welcome()
  {
    return LocalizationManager.Instance.GetCurrentTranslation("MultiplicationLevel2Welcome");
  }

  public static string MultiplicationLevel3Welcome()
  {
    return LocalizationManager.Instance.GetCurrentTranslation("MultiplicationLevel3Welcome");
  }

  public static string DivisionLevel1Welcome()
  {
    return LocalizationManager.Instance.GetCurrentTranslation("DivisionLevel1Welcome");
  }

  public static string DivisionLevel2Welcome()
  {
    return LocalizationManager.Instance.GetCurrentTranslation("DivisionLevel2Welcome");
  }

  public static string DivisionLevel3Welcome()
  {
    return LocalizationManager.Instance.GetCurrentTranslation("DivisionLevel3Welcome");
  }

  public static string GameCompleted()
  {
    return LocalizationManager.Instance.GetCurrentTranslation("GameCompleted");
  }

  /// <summary>
  /// Unlike the translated entries, these Defender, Platform and Racer texts are English literals
  /// and do not pass through the translation lookup.
  /// </summary>
  public static string DefenderWelcome()
  {
    return "All hands on deck, Space Cadet! There is an asteroid field approaching that will do some serious damage to the planet. Use the blaster station to break up the asteroids!";
  }

  public static string DefenderFirstObsticle()
  {
    return "Brace yourself, giant asteroid approaching! Quickly answer the math fact to break it up!";
  }

  public static string DefenderEnd()
  {
    return "Boo ya! The planet is now safe from the asteroid field! You are now a true planet defender.";
  }

  public static string PlatformWelcome()
  {
    return "Alert! Your satellite stations have been hacked. Your robot will need to get passed the defender bots to fix each station.";
  }

  public static string PlatformFirstObsticle()
  {
    return "Reprogram the computer station by answering each math fact correctly. Watch out for the defender bots.";
  }

  public static string PlatformEnd()
  {
    return "Great work! The satellites are fixed and the defender bots are back on our side.";
  }

  public static string RacerWelcome()
  {
    return "Every space cadet needs to know how to command their spaceship. Get some extra boost by mastering your math facts, and make sure to watch out for asteroids!";
  }

  public static string RacerFirstObsticle()
  {
    return "Heads up! There is an over sized asteroid heading straight towards your ship! Answer the math problem to dodge the asteroid.";
  }

  public static string RacerEnd()
  {
    return "Phew! That was close. Great flying out there, cadet. Keep doing mission sprints to master more math facts.";
  }

  public static string LearningCardWelcome()
  {
    return LocalizationManager.Instance.GetCurrentTranslation("LearningCardWelcome");
  }

  /// <summary>
  /// $1 receives the procedure, and both $2 and $3 receive the level, each wrapped in one leading
  /// and one trailing space. With procedure "Addition" and level "2", the template "Start
  /// $1level$2now" becomes "Start  Addition level 2 now".
  /// </summary>
  public static string PostTestWelcome(string procedure, string level)
  {
    string text = LocalizationManager.Instance.GetCurrentTranslation("PostTestWelcome");
    // string.Replace swaps every occurrence, so a marker repeated in the template is filled each
    // time. A template without a marker simply drops that value.
    text = text.Replace("$1", " " + procedure + " ");
    text = text.Replace("$2", " " + level + " ");
    text = text.Replace("$3", " " + level + " ");
    return text;
  }

  /// <summary>
  /// numberOfProblems arrives as text and is padded before insertion, so "5" fills $1 with " 5 ".
  /// </summary>
  public static string PreTestWelcome(string numberOfProblems)
  {
    string text = LocalizationManager.Instance.GetCurrentTranslation("PreTestWelcome");
    text = text.Replace("$1", " " + numberOfProblems + " ");
    return text;
  }

  /// <summary>
  /// PreTestPerfect, PreTestFailed and PostTestPerfect share this fill: $1 takes the procedure and
  /// $2 the level, each padded with spaces. A $3 in these templates stays as written.
  /// </summary>
  public static string PreTestPerfect(string procedure, string level)
  {
    string text = LocalizationManager.Instance.GetCurrentTranslation("PreTestPerfect");
    text = text.Replace("$1", " " + procedure + " ");
    text = text.Replace("$2", " " + level + " ");
    return text;
  }

  public static string PreTestFailed(string procedure, string level)
  {
    string text = LocalizationManager.Instance.GetCurrentTranslation("PreTestFailed");
    text = text.Replace("$1", " " + procedure + " ");
    text = text.Replace("$2", " " + level + " ");
    return text;
  }

  public static string PostTestPerfect(string procedure, string level)
  {
    string text = LocalizationManager.Instance.GetCurrentTranslation("PostTestPerfect");
    text = text.Replace("$1", " " + procedure + " ");
    text = text.Replace("$2", " " + level + " ");
    return text;
  }

  public static string PostTestFailed()
  {
    return LocalizationManager.Instance.GetCurrentTranslation("PostTestFailed");
  }

  /// <summary>
  /// The template named by notificationKey gets $1 replaced by playerOneName, formatted through
  /// CTFMultiplayerData's team-colored lookup relative to the local Photon player. No spaces are
  /// added around the name, unlike the test messages.
  /// </summary>
  public static string AnnouncementTextToDisplay(string notificationKey, string playerOneName, string playerTwoName = null)
  {
    string text = LocalizationManager.Instance.GetCurrentTranslation(notificationKey);
    text = text.Replace("$1", CTFMultiplayerData.Instance.GetTeamColoredNameByNameKey(PhotonNetwork.player, playerOneName));
    // $2 is filled only when a second name is passed. With the default null, any $2 marker stays
    // in the returned text.
    if (playerTwoName != null)
      text = text.Replace("$2", CTFMultiplayerData.Instance.GetTeamColoredNameByNameKey(PhotonNetwork.player, playerTwoName));
    return text;
  }

  /// <summary>
  /// Same flow as AnnouncementTextToDisplay, except the names come from GetTeamNameByNameKey rather
  /// than the colored variant.
  /// </summary>
  public static string AnnouncementTextToPlay(string notificationKey, string playerOneName, string playerTwoName = null)
  {
    string text = LocalizationManager.Instance.GetCurrentTranslation(notificationKey);
    text = text.Replace("$1", CTFMultiplayerData.Instance.GetTeamNameByNameKey(PhotonNetwork.player, playerOneName));
    if (playerTwoName != null)
      text = text.Replace("$2", CTFMultiplayerData.Instance.GetTeamNameByNameKey(PhotonNetwork.player, playerTwoName));
    return text;
  }

  /// <summary>
  /// The key here is WaitingForPlayersToBeReady, not the method name. A count of 3 fills $1 with "
  /// 3 ".
  /// </summary>
  public static string WaitingForMorePlayersToBeReady(int players)
  {
    string currentTranslation = LocalizationManager.Instance.GetCurrentTranslation("WaitingForPlayersToBeReady");
    currentTranslation = currentTranslation.Replace("$1", " " + players.ToString() + " ");
    return currentTranslation;
  }
}
