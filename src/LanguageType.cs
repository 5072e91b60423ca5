/// <summary>
/// Languages the texts are translated into.
/// </summary>
public enum LanguageType
{
    ENGLISH,
    SPANISH
}
