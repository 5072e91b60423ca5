using UnityEngine;

/// <summary>
/// Base for store listeners. Subclasses load their dispatcher in Awake and register in OnEnable.
/// </summary>
public abstract class DashboardAgentStoreEventListenerBase : MonoBehaviour {

    // event that we will checking to notify
    [HideInInspector]
    public DashboardAgentStoreEventDispatcher dashBoardAgentStoreEvent;

    // unlock the items
    public Unlockable unlockable;

    // on event raised, we will fire response
    public abstract void EventRaised(Unlockable unlockable);

}
