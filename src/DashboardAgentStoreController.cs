/*
 * Coordinates the agent store panel. Show uses school hours and the clock to decide whether the
 * store opens with or without a countdown, or closes at once. Store buttons call back into it to
 * open the purchase or not-enough-credits dialog, or to get a free item. A free purchase keeps the
 * event type, unlockable and dispatcher in fields until the server answers through
 * ItemPurchasesSuccessfully. That callback records the item as purchased and equipped and raises
 * both the caller's dispatcher and the status-change event.
 */
using UnityEngine;

public class DashboardAgentStoreController : MonoBehaviour
{
    private DashboardAgentStoreDialogBoxController dashboardAgentStoreDialogBoxController;
    private AgentStoreUserEquipUnlockables agentStoreUserEquipUnlockables;
    private AgentStoreUnlockablePurchases agentStoreUnlockablePurchases;

    private GameObject dashboardAgentStoreClockGameObject;
    private GameObject unlockablesButtonsPanel;

    /// <summary>
    /// This field and the unlockable and dispatcher fields below hold the last free purchase for
    /// its callback. A second free purchase before the first reply overwrites them.
    /// </summary>
    private DashboardAgentStoreEventType dashboardAgentStoreEventType;

    [HideInInspector]
    public DashboardAgentStoreEventDispatcher dashBoardAgentStorCategoryButtonChangeEvent;
    private DashboardAgentStoreEventDispatcher dashBoardAgentStoreEvent;
    private Unlockable unlockable;
    private DashboardAgentClockController dashboardAgentClockController;
    private DashboardAgentStoreUnlockablesItemController dashboardAgentStoreUnlockablesItemController;

    private void Awake()
    {
        dashboardAgentStoreClockGameObject = ReferenceManager.Instance.Find("DashboardAgentStoreClock");
        // The clock controller is found by a fixed path under this object, while the clock object
        // itself is looked up through ReferenceManager.
        dashboardAgentClockController = transform.Find("DashboardContainer/CenterPanel/AgentPanel/AgentUnlockableSelectionPanel/DashboardAgentStoreClock").GetComponent<DashboardAgentClockController>();
        dashboardAgentStoreDialogBoxController = ReferenceManager.Instance.Find("DashbaordAgentStoreDialogBox").GetComponent<DashboardAgentStoreDialogBoxController>();
        // This is the same asset path the store buttons load, so raising it here reaches the same
        // listeners.
        dashBoardAgentStorCategoryButtonChangeEvent = Resources.Load<DashboardAgentStoreEventDispatcher>("ScriptableObjects/DashboardAgentUnlockableButtonStatusChangeEvent"); ;
        agentStoreUserEquipUnlockables = Resources.Load<AgentStoreUserEquipUnlockables>( "ScriptableObjects/AgentStoreUseEquipUnlockables" );
        agentStoreUnlockablePurchases = Resources.Load<AgentStoreUnlockablePurchases>("ScriptableObjects/AgentStoreUnlockablePurchases");
        dashboardAgentStoreUnlockablesItemController = GetComponent<DashboardAgentStoreUnlockablesItemController>();
    }

    private void Start()
    {
        // The dialog starts hidden. Only the two Display methods below show it.
        dashboardAgentStoreDialogBoxController.gameObject.SetActive( false );
    }

    public void Show()
    {
        // Outside school hours there is no time limit, so IsTimeUp is not called and the clock
        // stays off.
        if ( !Singleton<Data>.Instance.currentStatistics.in_school_hours )
        {
            dashboardAgentClockController.TurnOffClock();
            dashboardAgentStoreUnlockablesItemController.PopulateUnlockableButtonsWhenFirstAgentPanelOpened();
        }
        else if ( dashboardAgentClockController.IsTimeUp() )
        {
            dashboardAgentClockController.TimerExpired();
        }
        else
        {
            dashboardAgentClockController.TurnOnClock();
            // Buttons are populated only when the store opens. A used-up budget closes the panel
            // without populating them.
            dashboardAgentStoreUnlockablesItemController.PopulateUnlockableButtonsWhenFirstAgentPanelOpened();
        }
    }

    public void DisplayClock()
    {
        if(dashboardAgentStoreClockGameObject != null)
        {
            dashboardAgentStoreClockGameObject.SetActive( true );
        }
    }

    public void DisplaylockablesButtonsPanel()
    {
        if ( unlockablesButtonsPanel != null )
        {
            unlockablesButtonsPanel.SetActive( true );
        }
    }

    public void DisableDislogBox()
    {
        if(dashboardAgentStoreDialogBoxController != null)
        {
            dashboardAgentStoreDialogBoxController.gameObject.SetActive( false );
        }
    }

    public void DisplayDialogBox(DashboardAgentStoreEventType dashboardAgentStoreEventType , Unlockable unlockable , DashboardAgentStoreEventDispatcher dashBoardAgentStoreEvent)
    {
        dashboardAgentStoreDialogBoxController.gameObject.SetActive( true );
        dashboardAgentStoreDialogBoxController.InitProperties( dashboardAgentStoreEventType, unlockable , dashBoardAgentStoreEvent );
    }

    public void DisplayNotEnoughCreditsDialogBox()
    {
        dashboardAgentStoreDialogBoxController.gameObject.SetActive(true);
        dashboardAgentStoreDialogBoxController.DisplayNotEnoughCreditsMessage();
    }


    public void PurchaseZeroPriceUnlockable(DashboardAgentStoreEventType dashboardAgentStoreEventType , Unlockable unlockable , DashboardAgentStoreEventDispatcher dashBoardAgentStoreEvent  )
    {
        this.dashboardAgentStoreEventType = dashboardAgentStoreEventType;
        this.unlockable = unlockable;
        this.dashBoardAgentStoreEvent = dashBoardAgentStoreEvent;

        // ItemPurchasesSuccessfully receives the result of this request.
        Singleton<RequestHandler>.Instance.PurchaseUnlockable( this.unlockable.id, ItemPurchasesSuccessfully );
    }

    private string GetCategoryUid()
    {
        // Maps the stored event type to a category UID. Color and PrimaryColor both map to COLOR,
        // and any type without a mapping gives an empty string.
        if ( this.dashboardAgentStoreEventType == DashboardAgentStoreEventType.DashboardAgentColor || dashboardAgentStoreEventType == DashboardAgentStoreEventType.DashboardAgentPrimaryColor )
        {
            return "COLOR";
        }
        else if ( dashboardAgentStoreEventType == DashboardAgentStoreEventType.DashboardAgentIcon )
        {
            return "ICON";
        }
        else if ( dashboardAgentStoreEventType == DashboardAgentStoreEventType.DashboardAgentPattern )
        {
            return "ASTROPATTERN";
        }
        else if ( dashboardAgentStoreEventType == DashboardAgentStoreEventType.DashboardAgentVisor )
        {
            return "VISOR";
        }
        else if ( dashboardAgentStoreEventType == DashboardAgentStoreEventType.DashboardRobotPattern )
        {
            return "BOTPATTERN";
        }
        else if ( dashboardAgentStoreEventType == DashboardAgentStoreEventType.DashboardSpaceshipPattern )
        {
            return "SHIPPATTERN";
        }
        else if ( dashboardAgentStoreEventType == DashboardAgentStoreEventType.DashboardTurretPattern )
        {
            return "TURRETPATTERN";
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Only logs the error. Unlike the button base, it shows no robot message.
    /// </summary>
    public void RequestError(string message, int statusCode, string categoryName)
    {
        Singleton<JavaScriptCommunicator>.Instance.CacheStep(categoryName + "  -:-" + message + "  Code : " + statusCode);
    }

    public void RequestSuccess(string message)
    {
        Singleton<JavaScriptCommunicator>.Instance.CacheStep(message);
        // Raised with the unlockable stored by the last free purchase.
        dashBoardAgentStorCategoryButtonChangeEvent.Raise(unlockable);
    }


    public void ItemPurchasesSuccessfully( bool isSuccess , string errorMessage , int statusCode )
    {
        if ( isSuccess )
        {
            // A free item is marked both equipped in its category and purchased. For example, a
            // free visor is equipped under VISOR right away.
            agentStoreUserEquipUnlockables.UpdateUserEquippedUnlockables( unlockable.id , GetCategoryUid() );
            agentStoreUnlockablePurchases.UpdateUnlockablePurchases( unlockable.id );
            // The caller's dispatcher is raised before RequestSuccess raises the status-change
            // event.
            dashBoardAgentStoreEvent.Raise( unlockable );
            RequestSuccess(GetCategoryUid() + " : Purchased Successfull");
        }
        else
        {
            RequestError( errorMessage, statusCode, GetCategoryUid());
        }
    }
}
