/// <summary>
/// Letter case asked for when a procedure is turned into text.
/// </summary>
public enum StringCase
{
    Lower,
    Upper,
    Default
}
