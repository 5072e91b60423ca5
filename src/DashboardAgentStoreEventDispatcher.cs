/*
 * Forwards a chosen unlockable to every listener currently registered. Listeners add and remove
 * themselves through RegisterListener and UnRegisterListener, and Raise calls EventRaised on each
 * one in registration order.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu (menuName = "Blue Streak Math/Dash Board Agent  Events Dispatcher")]
public class DashboardAgentStoreEventDispatcher : ScriptableObject
{
    private List<DashboardAgentStoreEventListenerBase> dashBoardAgentStoreEventListenerBaseList = new List<DashboardAgentStoreEventListenerBase>();

    public void Raise(Unlockable unlockable)
    {
        // foreach throws InvalidOperationException if a listener registers or unregisters from
        // inside EventRaised while this loop runs.
        foreach (DashboardAgentStoreEventListenerBase agentStoreCustomizationEventListener in dashBoardAgentStoreEventListenerBaseList)
        {                
            agentStoreCustomizationEventListener.EventRaised(unlockable);
        }
    }
    
    public void RegisterListener(DashboardAgentStoreEventListenerBase dashBoardAgentStoreEventListenerBase)
    {
        // A listener added twice is called twice per Raise.
        dashBoardAgentStoreEventListenerBaseList.Add(dashBoardAgentStoreEventListenerBase);
    }
    
    public void UnRegisterListener(DashboardAgentStoreEventListenerBase dashBoardAgentStoreEventListenerBase)
    {
        // List.Remove drops only the first matching occurrence.
        dashBoardAgentStoreEventListenerBaseList.Remove(dashBoardAgentStoreEventListenerBase);
    }
}
