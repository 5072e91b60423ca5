/// <summary>
/// Handler called by LocalizationManager when the language changes.
/// </summary>
public delegate void LocalizationDelegates(LanguageType languageType);
