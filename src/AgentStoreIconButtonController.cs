/*
 * Runs one agent icon button in the agent store, deciding from the item's state, its cost and the
 * player's credits what a click does. Awake loads the icon event asset, Init binds the item, its
 * name, price and image, and a click either shows and equips the icon, starts a free or paid
 * purchase, or reports too few credits. Equip replies return through UserEquipLockableSuccess.
 */
using UnityEngine;
using UnityEngine.UI;

public class AgentStoreIconButtonController : AgentStoreUnlockableButtonBase
{
    public override void Awake()
    {
        base.Awake();
        dashBoardAgentStoreEvent =
            Resources.Load<DashboardAgentStoreEventDispatcher>("ScriptableObjects/DashboardAgentIconEvent");
    }

    public override void Init(Unlockable unlockable)
    {
        this.unlockable = unlockable;
        // Every call to Init adds another click listener, so it should run once per button.
        GetComponent<Button>().onClick.AddListener(OnButtonClicked);
        SetNameAndPrice(this.unlockable);

        SetupButtonImage();
    }

    public void OnButtonClicked()
    {
        if (IsUnlockableIsForPurchase())
        {
            // Listeners receive the item through this event before the equip request is sent.
            dashBoardAgentStoreEvent.Raise(unlockable);
            Singleton<RequestHandler>.Instance.EquipUnlockables(unlockable.id, UserEquipLockableSuccess);
        }
        else if (int.Parse(unlockable.cost) <= 0)
        {
            // A cost of "0" or less takes this branch. A cost that is not an integer string makes
            // int.Parse throw here.
            dashboardAgentStoreController.PurchaseZeroPriceUnlockable(DashboardAgentStoreEventType.DashboardAgentIcon,
                unlockable, dashBoardAgentStoreEvent);
        }
        else if (PlayerHasEnoughCreditsForUnlockable())
        {
            dashboardAgentStoreController.DisplayDialogBox(DashboardAgentStoreEventType.DashboardAgentIcon, unlockable,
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
        // A failed reply leaves the equipped record as it was and forwards the error text and
        // status code.
        if (isSuccess)
        {
            agentStoreUserEquipUnlockables.UpdateUserEquippedUnlockables(unlockableId, "ICON");
            RequestSuccess("Equiped Successfull", "ICON");
        }
        else
        {
            RequestError(errorMessage, statusCode, "ICON");
        }
    }
}
