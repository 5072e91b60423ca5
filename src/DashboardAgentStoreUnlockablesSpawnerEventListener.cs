/*
 * Repopulates the store's item list for an unlockable's category when the spawner event is raised,
 * using the controller found on the DashboardHud reference. It listens only while enabled.
 */
using UnityEngine;

public class DashboardAgentStoreUnlockablesSpawnerEventListener : DashboardAgentStoreEventListenerBase {

    private DashboardAgentStoreUnlockablesItemController agentStoreUnlockablesItemController;

    public void Awake() {
        // Needs a DashboardHud entry in ReferenceManager when Awake runs.
        agentStoreUnlockablesItemController = ReferenceManager.Instance.Find("DashboardHud").GetComponent<DashboardAgentStoreUnlockablesItemController>();
        dashBoardAgentStoreEvent = Resources.Load<DashboardAgentStoreEventDispatcher>("ScriptableObjects/DashboardAgentSpwanerEvent");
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
        // Only the unlockable's category id is passed on.
        agentStoreUnlockablesItemController.populate(unlockable.unlockable_category_id);
    }
}
