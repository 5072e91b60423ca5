using UnityEngine;

/// <summary>
/// The store's astronaut preview ("DashboardAstronautDisplay"). It shows the equipped pattern,
/// visor, colour and icon through the preview listeners on it and its children, the ones a store
/// click drives: when it first starts, each time it is shown again, and on a gender change.
/// </summary>
public class DashboardAstronautDisplayController : MonoBehaviour
{
    private bool started;

    private void Start()
    {
        started = true;
        SetUserEquipUnlockables();
    }

    /// <summary>
    /// After Start only: on the first enable the children's Awakes may not have run yet.
    /// </summary>
    private void OnEnable()
    {
        if (started)
        {
            SetUserEquipUnlockables();
        }
    }

    public void SetUserEquipUnlockables()
    {
        AgentStoreUserEquipUnlockables equipped = Resources.Load<AgentStoreUserEquipUnlockables>("ScriptableObjects/AgentStoreUseEquipUnlockables");
        AgentStoreUnlockables unlockables = Resources.Load<AgentStoreUnlockables>("ScriptableObjects/AgentStoreUnlockables");
        foreach (DashboardAgentStoreEventListenerBase listener in GetComponentsInChildren<DashboardAgentStoreEventListenerBase>())
        {
            string categoryUid = listener is DashboardAgentPatternEventListener ? "ASTROPATTERN"
                : listener is DashboardAgentVisorEventListener ? "VISOR"
                : listener is DashboardAgentPrimaryColorEventListener ? "COLOR"
                : listener is DashboardAgentIconEventListener ? "ICON"
                : null;
            if (categoryUid == null)
            {
                continue;
            }
            Unlockable unlockable = unlockables.GetUnlockableById(equipped.GetUserEquippedUnlockableUnlockableIdByCategoryUID(categoryUid));
            if (unlockable != null)
            {
                listener.EventRaised(unlockable);
            }
        }
    }
}
