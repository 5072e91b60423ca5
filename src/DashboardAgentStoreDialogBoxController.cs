using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The store's dialog ("DashbaordAgentStoreDialogBox"), with children "MessageLabel"
/// (TextMeshProUGUI), "YesButton" and "NoButton". It asks to confirm buying a priced item, or says
/// the credits are too few (then only No, which closes it, is shown).
/// </summary>
public class DashboardAgentStoreDialogBoxController : MonoBehaviour
{
    private TextMeshProUGUI messageLabel;
    private Button yesButton;
    private Unlockable unlockable;
    private DashboardAgentStoreEventDispatcher previewEvent;
    private DashboardAgentStoreEventDispatcher creditUpdateEvent;
    private DashboardAgentStoreEventDispatcher statusChangeEvent;
    private AgentStoreUnlockableCategory agentStoreUnlockableCategory;
    private AgentStoreUserEquipUnlockables agentStoreUserEquipUnlockables;
    private AgentStoreUnlockablePurchases agentStoreUnlockablePurchases;

    private void Awake()
    {
        messageLabel = transform.Find("MessageLabel").GetComponent<TextMeshProUGUI>();
        yesButton = transform.Find("YesButton").GetComponent<Button>();
        yesButton.onClick.AddListener(Purchase);
        transform.Find("NoButton").GetComponent<Button>().onClick.AddListener(Close);
        creditUpdateEvent = Resources.Load<DashboardAgentStoreEventDispatcher>("ScriptableObjects/DashboardAgentCreditUpdateEvent");
        statusChangeEvent = Resources.Load<DashboardAgentStoreEventDispatcher>("ScriptableObjects/DashboardAgentUnlockableButtonStatusChangeEvent");
        agentStoreUnlockableCategory = Resources.Load<AgentStoreUnlockableCategory>("ScriptableObjects/AgentStoreUnlockableCategories");
        agentStoreUserEquipUnlockables = Resources.Load<AgentStoreUserEquipUnlockables>("ScriptableObjects/AgentStoreUseEquipUnlockables");
        agentStoreUnlockablePurchases = Resources.Load<AgentStoreUnlockablePurchases>("ScriptableObjects/AgentStoreUnlockablePurchases");
    }

    /// <summary>
    /// The item's own category decides where it is equipped, so the event type is not needed.
    /// </summary>
    public void InitProperties(DashboardAgentStoreEventType dashboardAgentStoreEventType, Unlockable unlockable, DashboardAgentStoreEventDispatcher dashBoardAgentStoreEvent)
    {
        this.unlockable = unlockable;
        previewEvent = dashBoardAgentStoreEvent;
        messageLabel.text = "Buy " + unlockable.name + " for <sprite=0> " + unlockable.cost + "?";
        yesButton.gameObject.SetActive(true);
        yesButton.interactable = true;
    }

    public void DisplayNotEnoughCreditsMessage()
    {
        messageLabel.text = "You do not have enough credits for this item yet.";
        yesButton.gameObject.SetActive(false);
    }

    private void Purchase()
    {
        // Off until the server answers, so a double tap buys once.
        yesButton.interactable = false;
        Singleton<RequestHandler>.Instance.PurchaseUnlockable(unlockable.id, PurchaseFinished);
    }

    /// <summary>
    /// On success the item is owned and equipped, the credits drop by its cost, the credit label,
    /// the preview and the button labels follow, and the dialog closes.
    /// </summary>
    private void PurchaseFinished(bool isSuccess, string errorMessage, int statusCode)
    {
        if (!isSuccess)
        {
            Singleton<JavaScriptCommunicator>.Instance.CacheStep("Purchase " + unlockable.id + "  -:-" + errorMessage + "  Code : " + statusCode);
            messageLabel.text = errorMessage;
            yesButton.gameObject.SetActive(false);
            return;
        }

        agentStoreUnlockablePurchases.UpdateUnlockablePurchases(unlockable.id);
        agentStoreUserEquipUnlockables.UpdateUserEquippedUnlockables(unlockable.id, agentStoreUnlockableCategory.GetCatergoryNameByID(unlockable.unlockable_category_id));
        Singleton<Data>.Instance.currentStatistics.credits -= int.Parse(unlockable.cost);
        creditUpdateEvent.Raise(unlockable);
        previewEvent.Raise(unlockable);
        statusChangeEvent.Raise(unlockable);
        Close();
    }

    private void Close()
    {
        ReferenceManager.Instance.Find("DashboardHud").GetComponent<DashboardAgentStoreController>().DisableDislogBox();
    }
}
