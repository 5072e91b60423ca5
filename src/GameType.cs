/// <summary>
/// The kind of round being played; picks the scene and the music.
/// </summary>
public enum GameType
{
    Defender,
    Platform,
    Racing,
    JetpackParty,
    CaptureTheFlag,
    LearningCard,
    Pretest,
    Posttest
}
