/*
 * When the avatar gender change event is raised, it tells the avatar controller on this object to
 * redisplay the local avatar, and listens only while enabled.
 */
using UnityEngine;

public class DashboardAvatarGenderEventListener : DashboardAgentStoreEventListenerBase {

    private AvatarControllerBase avatarControllerBase;

    public void Awake() {
        avatarControllerBase = GetComponent<AvatarControllerBase>();
        dashBoardAgentStoreEvent = Resources.Load<DashboardAgentStoreEventDispatcher>("ScriptableObjects/DashboardAvatarGenderChangeEvent");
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
        // The unlockable argument is ignored; the controller redraws the local avatar.
        avatarControllerBase.DisplayLocalAvatar();
    }
}
