/*
 * When the agent gender change event is raised, it tells the astronaut display controller on this
 * object to reapply the user's equipped unlockables, and listens only while enabled.
 */
using UnityEngine;

public class DashboardAgentStoreGenderEventListener : DashboardAgentStoreEventListenerBase {

    private DashboardAstronautDisplayController dashboardAgentController;

    public void Awake() {
        dashboardAgentController = GetComponent<DashboardAstronautDisplayController>();
        dashBoardAgentStoreEvent = Resources.Load<DashboardAgentStoreEventDispatcher>("ScriptableObjects/DashboardAgentGenderChangeEvent");
    }

    public void OnEnable() {
        dashBoardAgentStoreEvent.RegisterListener(this);
    }

    public void OnDisable() {
        dashBoardAgentStoreEvent.UnRegisterListener(this);
    }

    void OnApplicationQuit() {
        dashBoardAgentStoreEvent.UnRegisterListener(this);
    }

    public override void EventRaised(Unlockable unlockable) {
        // The unlockable argument is ignored; the controller redraws from the user's equipped
        // items.
        dashboardAgentController.SetUserEquipUnlockables();
    }
}
