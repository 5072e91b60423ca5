/*
 * Switches the agent store between categories. RefreshAgentPanelDemoImageAndCategoryButtons shows
 * the preview display for the chosen category, hides the others, sets the localized title and
 * raises the spawner event. For every category except Gender, the raised Unlockable carries only
 * the category id looked up from the category asset. Gender instead raises a blank Unlockable and
 * stores the choice in PlayerPrefs. Awake must resolve the displays and the title label through
 * ReferenceManager before any refresh runs.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DashboardAgentCategorySelectionController : MonoBehaviour
{
    private GameObject dashboardAgent;
    private GameObject dashboardIcon;
    private GameObject dashboardSpaceShip;
    private GameObject dashboardRobot;
    private GameObject dashboardTurret;
    private GameObject dashboardGenderPanel;

    private DashboardAgentStoreUnlockablesItemController agentStoreUnlockablesItemController;
    private AgentStoreUnlockableCategory agentStoreUnlockableCatagories;
    private DashboardAgentStoreEventDispatcher dashBoardAgentStoreEvent;

    TextMeshProUGUI categorySelectionTxt;
    /// <summary>
    /// The category button currently shown. On the next selection it is switched back to its
    /// inactive sprite.
    /// </summary>
    DashboardStoreCategoryButtonController currentDashBoardStoreCategoryButtonController;
    DashboardStoreCategoryButtonController previousDashBoardStoreCategoryButtonController;
    public void Awake()
    {
        agentStoreUnlockablesItemController = GetComponent<DashboardAgentStoreUnlockablesItemController>();
        // Each refresh raises this dispatcher once, either with the category placeholder or, for
        // Gender, with a blank Unlockable.
        dashBoardAgentStoreEvent = Resources.Load<DashboardAgentStoreEventDispatcher>("ScriptableObjects/DashboardAgentSpwanerEvent");
        agentStoreUnlockableCatagories = Resources.Load<AgentStoreUnlockableCategory>("ScriptableObjects/AgentStoreUnlockableCategories");
        // Each display is looked up by name once. A missing object leaves a null field, and
        // SetActive in the refresh then throws.
        dashboardRobot = ReferenceManager.Instance.Find("DashboardRobotDisplay");
        dashboardSpaceShip = ReferenceManager.Instance.Find("DashboardSpaceShipDisplay");
        dashboardAgent = ReferenceManager.Instance.Find("DashboardAstronautDisplay");
        dashboardTurret = ReferenceManager.Instance.Find("DashboardTurretDisplay");
        dashboardIcon = ReferenceManager.Instance.Find("DashboardIconDisplay");
        dashboardGenderPanel = ReferenceManager.Instance.Find("DashboardGenderSelectionPanel");
        categorySelectionTxt = ReferenceManager.Instance.Find("DashBoardCategoryTitleTxt").GetComponent<TextMeshProUGUI>();
    }


    public void RefreshAgentPanelDemoImageAndCategoryButtons(DashboardStoreCategoryButtonType dashBoardStoreCategoryButtonType , DashboardStoreCategoryButtonController currentDashBoardStoreCategoryButtonController)
    {
        // Clicking the button that is already current leaves its sprite alone. Only a different
        // previous button is switched to inactive.
        if(this.currentDashBoardStoreCategoryButtonController != null && this.currentDashBoardStoreCategoryButtonController != currentDashBoardStoreCategoryButtonController)
        {
            this.currentDashBoardStoreCategoryButtonController.DisplayInActiveSprite();
        }
        this.currentDashBoardStoreCategoryButtonController = currentDashBoardStoreCategoryButtonController;
        

        // The branches set this to the UID of the selected category, which the lookup after them
        // uses.
        string categoryUid = string.Empty;
        if ( dashBoardStoreCategoryButtonType == DashboardStoreCategoryButtonType.ASTRO_PATTERN )
        {
            // Every branch sets all six displays explicitly, so nothing from the previous category
            // stays visible.
            dashboardIcon.SetActive( false );
            dashboardAgent.SetActive( true );
            dashboardSpaceShip.SetActive( false );
            dashboardRobot.SetActive( false );
            dashboardTurret.SetActive( false );
            dashboardGenderPanel.SetActive(false);
            SetCategoryTitleText("AstroPattern");
            categoryUid = "ASTROPATTERN";
        }
        else if ( dashBoardStoreCategoryButtonType == DashboardStoreCategoryButtonType.ROBOT )
        {
            dashboardRobot.SetActive(true);
            dashboardIcon.SetActive(false);
            dashboardAgent.SetActive( false );
            dashboardSpaceShip.SetActive( false );
            dashboardTurret.SetActive( false );
            dashboardGenderPanel.SetActive(false);
            categoryUid = "BOTPATTERN";
            SetCategoryTitleText("BotPattern");
        }
        else if( dashBoardStoreCategoryButtonType == DashboardStoreCategoryButtonType.GENDER )
        {
            // Gender shows the astronaut preview with the gender panel on top of it.
            dashboardGenderPanel.SetActive( true );
            dashboardRobot.SetActive( false );
            dashboardIcon.SetActive( false );
            dashboardAgent.SetActive( true );
            dashboardSpaceShip.SetActive( false );
            dashboardTurret.SetActive( false );
            // The blank Unlockable has no category id. The branch returns before the category
            // lookup, so Gender needs no entry in the category asset.
            Unlockable tempUnlockable = new Unlockable();
            dashBoardAgentStoreEvent.Raise( tempUnlockable );
            // Only this branch writes the SelectedCategory key.
            PlayerPrefs.SetString("SelectedCategory", "GenderCategory");
            SetCategoryTitleText( "Gender" );
            return;
        }
        else if ( dashBoardStoreCategoryButtonType == DashboardStoreCategoryButtonType.SPACE_SHIP )
        {
            dashboardGenderPanel.SetActive( false );
            dashboardSpaceShip.SetActive( true );
            dashboardRobot.SetActive( false );
            dashboardIcon.SetActive( false );
            dashboardAgent.SetActive( false );
            dashboardTurret.SetActive( false );
            categoryUid = "SHIPPATTERN";
            SetCategoryTitleText("ShipPattern");
        }
        else if ( dashBoardStoreCategoryButtonType == DashboardStoreCategoryButtonType.TURRET )
        {
            dashboardGenderPanel.SetActive( false );
            dashboardTurret.SetActive( true );
            dashboardSpaceShip.SetActive( false );
            dashboardIcon.SetActive( false );
            dashboardRobot.SetActive( false );
            dashboardAgent.SetActive( false );
            categoryUid = "TURRETPATTERN";
            SetCategoryTitleText("TurretPattern");
        }
        else if ( dashBoardStoreCategoryButtonType == DashboardStoreCategoryButtonType.ICON )
        {
            dashboardGenderPanel.SetActive(false);
            dashboardIcon.SetActive( true );
            dashboardSpaceShip.SetActive( false );
            dashboardTurret.SetActive( false );
            dashboardRobot.SetActive( false );
            dashboardAgent.SetActive( false );
            categoryUid = "ICON";
            SetCategoryTitleText("Icon");
        }
        else
        {
            // Color and Visor share the astronaut preview and differ only in their title and UID.
            if ( dashBoardStoreCategoryButtonType == DashboardStoreCategoryButtonType.COLOR )
            {
                SetCategoryTitleText("Color");
                categoryUid = "COLOR";
            }
            else if ( dashBoardStoreCategoryButtonType == DashboardStoreCategoryButtonType.VISOR )
            {
                categoryUid = "VISOR";
                SetCategoryTitleText("Visor");
            }
            dashboardGenderPanel.SetActive(false);
            dashboardAgent.SetActive( true );
            dashboardTurret.SetActive( false );
            dashboardSpaceShip.SetActive( false );
            dashboardRobot.SetActive( false );
            dashboardIcon.SetActive( false );

        }
        // For example, selecting VISOR raises an Unlockable whose unlockable_category_id is the
        // VISOR category's id. The lookup result is dereferenced directly, so the UID must exist
        // in the asset.
        Unlockable unlockable = new Unlockable();
        unlockable.unlockable_category_id = agentStoreUnlockableCatagories.GetUnlockableCategoryByUID( categoryUid ).id;
        dashBoardAgentStoreEvent.Raise( unlockable );
    }
    
    public void SetCategoryTitleText(string key)
    {
        // The key is a localization key such as "Visor", translated into the current language.
        categorySelectionTxt.text = Singleton<LocalizationManager>.Instance.GetCurrentTranslation(key);
    }
}
