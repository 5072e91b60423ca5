/*
 * Lowers the displayed credit total by an unlockable's cost when the credit update event is
 * raised, and listens only while enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DashboardAgentStoreCreditsUpdatedListener : DashboardAgentStoreEventListenerBase {

    private TextMeshProUGUI textMeshProUGUI;

    public void Awake() {
        dashBoardAgentStoreEvent = Resources.Load<DashboardAgentStoreEventDispatcher>("ScriptableObjects/DashboardAgentCreditUpdateEvent");
        textMeshProUGUI = GetComponent<TextMeshProUGUI>();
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

        // The text and the cost must both parse as integers, e.g. "150" and "20" give "130".
        textMeshProUGUI.text = (int.Parse(textMeshProUGUI.text) - int.Parse(unlockable.cost)).ToString();
    }
}
