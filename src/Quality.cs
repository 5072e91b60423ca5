/// <summary>
/// Graphics quality level chosen by the player.
/// </summary>
public enum Quality
{
    High,
    Medium,
    Low
}
