/// <summary>
/// The category tabs of the agent store.
/// </summary>
public enum DashboardStoreCategoryButtonType
{
    COLOR,
    GENDER,
    ICON,
    VISOR,
    ASTRO_PATTERN,
    ROBOT,
    SPACE_SHIP,
    TURRET
}
