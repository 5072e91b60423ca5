/*
 * Runs one primary color button in the agent store and chooses what a click does from the item's
 * state, its cost and the player's credits. Awake loads the primary color event asset. Init tints
 * the button with the item's hex color instead of loading an image. A click either shows and
 * equips the color, starts a free or paid purchase, or reports too few credits. The equip reply
 * comes back through UserEquipLockableSuccess.
 */
using UnityEngine;
using UnityEngine.UI;

public class AgentStorePrimaryColorButtonController : AgentStoreUnlockableButtonBase
{
    public override void Awake()
    {
        base.Awake();
        dashBoardAgentStoreEvent = Resources.Load<DashboardAgentStoreEventDispatcher>(
            "ScriptableObjects/DashboardAgentPrimaryColorEvent");
    }

    public override void Init(Unlockable unlockable)
    {
        this.unlockable = unlockable;
        // Each call adds a click listener, so Init belongs once per button.
        GetComponent<Button>().onClick.AddListener(OnButtonClicked);
        SetNameAndPrice(this.unlockable);

        Color newCol;

        // hex_color is read without a leading '#', so "FF8800" becomes "#FF8800" before parsing.
        ColorUtility.TryParseHtmlString("#" + this.unlockable.hex_color, out newCol);

        buttonImage.color = newCol;
    }

    public void OnButtonClicked()
    {
        if (IsUnlockableIsForPurchase())
        {
            // Listeners are given the color before the equip request goes out.
            dashBoardAgentStoreEvent.Raise(unlockable);
            Singleton<RequestHandler>.Instance.EquipUnlockables(unlockable.id, UserEquipLockableSuccess);
        }
        else if (int.Parse(unlockable.cost) <= 0)
        {
            // Costs of "0" or below take the free path. A non-integer cost makes int.Parse throw.
            dashboardAgentStoreController.PurchaseZeroPriceUnlockable(
                DashboardAgentStoreEventType.DashboardAgentPrimaryColor, unlockable, dashBoardAgentStoreEvent);
        }
        else if (PlayerHasEnoughCreditsForUnlockable())
        {
            dashboardAgentStoreController.DisplayDialogBox(DashboardAgentStoreEventType.DashboardAgentPrimaryColor,
                unlockable, dashBoardAgentStoreEvent);
        }
        else
        {
            dashboardAgentStoreController.DisplayNotEnoughCreditsDialogBox();
        }
    }


    public override void UserEquipLockableSuccess(string unlockableId, bool isSuccess, string errorMessage,
        int statusCode)
    {
        // The equipped record is updated under COLOR only when the reply reports success.
        if (isSuccess)
        {
            agentStoreUserEquipUnlockables.UpdateUserEquippedUnlockables(unlockableId, "COLOR");
            RequestSuccess("Equiped Successfull", "COLOR");
        }
        else
        {
            RequestError(errorMessage, statusCode, "COLOR");
        }
    }
}
