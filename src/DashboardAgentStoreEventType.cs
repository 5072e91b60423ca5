/// <summary>
/// Which store item kind a purchase or equip event is about.
/// </summary>
public enum DashboardAgentStoreEventType
{
    DashboardAgentColor,
    DashboardAgentPrimaryColor,
    DashboardAgentIcon,
    DashboardAgentPattern,
    DashboardAgentVisor,
    DashboardRobotPattern,
    DashboardSpaceshipPattern,
    DashboardTurretPattern
}
