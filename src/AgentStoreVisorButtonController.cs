/*
 * Visor store button. On top of the base setup it loads the visor event dispatcher. A click does
 * one of four things: equips an owned visor, buys a free one, opens the purchase dialog when the
 * player can afford it, or shows the not-enough-credits dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class AgentStoreVisorButtonController : AgentStoreUnlockableButtonBase
{

    public override void Awake()
    {
        base.Awake();
        dashBoardAgentStoreEvent = Resources.Load<DashboardAgentStoreEventDispatcher>( "ScriptableObjects/DashboardAgentVisorEvent" );
    }

    public override void Init( Unlockable unlockable )
    {
        this.unlockable = unlockable;
        // Each Init call adds another click listener, so Init should run only once per button.
        gameObject.GetComponent<Button>().onClick.AddListener(OnButtonClicked);
        SetNameAndPrice( this.unlockable );
        SetupButtonImage();
    }

    public void OnButtonClicked()
    {

        // For an owned visor, raises the visor event and sends an equip request, which
        // UserEquipLockableSuccess answers.
        if ( IsUnlockableIsForPurchase() )
        {
            dashBoardAgentStoreEvent.Raise( unlockable );
            Singleton<RequestHandler>.Instance.EquipUnlockables( unlockable.id, UserEquipLockableSuccess );
        }
        else if ( int.Parse( unlockable.cost ) <= 0 )
        {
            dashboardAgentStoreController.PurchaseZeroPriceUnlockable( DashboardAgentStoreEventType.DashboardAgentVisor , unlockable , dashBoardAgentStoreEvent );
        }
        else if ( PlayerHasEnoughCreditsForUnlockable() )
        {
            // Reached only for a positive cost the player can afford. The dialog receives the
            // visor event type, the unlockable and the visor dispatcher.
            dashboardAgentStoreController.DisplayDialogBox( DashboardAgentStoreEventType.DashboardAgentVisor, unlockable , dashBoardAgentStoreEvent );
        }
        else
        {
            dashboardAgentStoreController.DisplayNotEnoughCreditsDialogBox();
        }
    }

    public override void UserEquipLockableSuccess( string unlockableId , bool isSuccess , string errorMessage , int statusCode )
    {
        if ( isSuccess )
        {
            // Records the equip under the VISOR category before RequestSuccess raises the
            // status-change event, so listeners already see the new state.
            agentStoreUserEquipUnlockables.UpdateUserEquippedUnlockables( unlockableId, "VISOR" );
            RequestSuccess("Equiped Successfull" , "VISOR");
        }
        else
        {
            RequestError( errorMessage, statusCode , "VISOR");
        }
    }
  
}
