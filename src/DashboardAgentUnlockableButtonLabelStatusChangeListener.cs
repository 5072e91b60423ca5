/*
 * Passes an unlockable to the store item controller on DashboardHud so it can update its buttons'
 * status whenever the button status change event is raised. It listens only while enabled.
 */
using UnityEngine;

public class DashboardAgentUnlockableButtonLabelStatusChangeListener : DashboardAgentStoreEventListenerBase {

    private DashboardAgentStoreUnlockablesItemController agentStoreUnlockablesItemController;

    public void Awake() {
        // Needs a DashboardHud entry in ReferenceManager when Awake runs.
        agentStoreUnlockablesItemController = ReferenceManager.Instance.Find("DashboardHud").GetComponent<DashboardAgentStoreUnlockablesItemController>();
        dashBoardAgentStoreEvent = Resources.Load<DashboardAgentStoreEventDispatcher>("ScriptableObjects/DashboardAgentUnlockableButtonStatusChangeEvent");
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
        // The whole unlockable is passed on, not just its id.
        agentStoreUnlockablesItemController.UpdateButtonsStatus(unlockable);
    }
}
