/*
 * Runs one astro pattern button in the agent store, choosing what a click does from the item's
 * state, its cost and the player's credits. Awake loads the event asset, Init binds the item and
 * its image, and a click either shows and equips the item, starts a free or paid purchase, or
 * reports too few credits. The equip reply comes back through UserEquipLockableSuccess.
 */
using UnityEngine;
using UnityEngine.UI;

public class AgentStoreAstroPatternButtonController : AgentStoreUnlockableButtonBase
{
    public override void Awake()
    {
        base.Awake();
        dashBoardAgentStoreEvent =
            Resources.Load<DashboardAgentStoreEventDispatcher>("ScriptableObjects/DashboardAgentPatternEvent");
    }

    public override void Init(Unlockable unlockable)
    {
        this.unlockable = unlockable;
        // Init must run once per button, because each call adds another click listener.
        GetComponent<Button>().onClick.AddListener(OnButtonClicked);
        SetNameAndPrice(this.unlockable);
        SetupButtonImage();
    }

    public void OnButtonClicked()
    {
        if (IsUnlockableIsForPurchase())
        {
            // The event is raised before the equip request, so listeners show the item while the
            // request is still pending.
            dashBoardAgentStoreEvent.Raise(unlockable);
            Singleton<RequestHandler>.Instance.EquipUnlockables(unlockable.id, UserEquipLockableSuccess);
        }
        else if (int.Parse(unlockable.cost) <= 0)
        {
            // A cost string of "0" or "-5" lands here. The cost must parse as an integer,
            // otherwise int.Parse throws and no dialog opens.
            dashboardAgentStoreController.PurchaseZeroPriceUnlockable(DashboardAgentStoreEventType.DashboardAgentPattern,
                unlockable, dashBoardAgentStoreEvent);
        }
        else if (PlayerHasEnoughCreditsForUnlockable())
        {
            dashboardAgentStoreController.DisplayDialogBox(DashboardAgentStoreEventType.DashboardAgentPattern, unlockable,
                dashBoardAgentStoreEvent);
        }
        else
        {
            dashboardAgentStoreController.DisplayNotEnoughCreditsDialogBox();
        }
    }


    public override void UserEquipLockableSuccess(string unlockableId, bool isSuccess, string errorMessage,
        int statusCode)
    {
        // Only a successful reply updates the local equipped record. A failure leaves that record
        // unchanged and passes the server's message and status code on.
        if (isSuccess)
        {
            agentStoreUserEquipUnlockables.UpdateUserEquippedUnlockables(unlockableId, "ASTROPATTERN");
            RequestSuccess("Equiped Successfull", "ASTROPATTERN");
        }
        else
        {
            RequestError(errorMessage, statusCode, "ASTROPATTERN");
        }
    }
}
