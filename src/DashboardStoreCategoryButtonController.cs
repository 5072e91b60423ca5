/*
 * Drives one category tab button in the agent store. Awake loads an active and an inactive sprite
 * for the button's category type and hooks the click handler. A click shows the active sprite and
 * passes the category and this button to the category selection controller on DashboardHud. At
 * Start only the ASTRO_PATTERN button begins active and triggers the first refresh; every other
 * button starts inactive.
 */
using UnityEngine;

public class DashboardStoreCategoryButtonController : MonoBehaviour {

    /// <summary>
    /// Folder under a Resources directory; each sprite name is added to it.
    /// </summary>
    private const string FILE_PATH = "Images/Template Files/agent store button/";

    private Sprite activeSprite;
    private Sprite inActiveSprite;

    private DashboardAgentCategorySelectionController dashboardCategorySelectionController;

    /// <summary>
    /// Set per button in the inspector; it must be set before Awake, because the sprites are chosen
    /// from it there.
    /// </summary>
    public DashboardStoreCategoryButtonType currentDashBoardStoreCategoryButtonType;

    /// <summary>
    /// The controller lookup and the sprite load happen in Awake, so both are ready before Start or
    /// any click uses them.
    /// </summary>
    private void Awake() {
        dashboardCategorySelectionController = ReferenceManager.Instance.Find("DashboardHud").GetComponent<DashboardAgentCategorySelectionController>();

        LoadActiveAndInActiveButtonsSprites();
        AttachEventListener();
    }

    // Use this for initialization
    void Start () {
        // ASTRO_PATTERN is the default tab, so it alone refreshes the panel at start and shows as
        // active.
        if (currentDashBoardStoreCategoryButtonType == DashboardStoreCategoryButtonType.ASTRO_PATTERN) {
            dashboardCategorySelectionController.RefreshAgentPanelDemoImageAndCategoryButtons(DashboardStoreCategoryButtonType.ASTRO_PATTERN, this);
            DisplayActiveSprite();
        } else {
            DisplayInActiveSprite();
        }
    }
	
	public void AttachEventListener() {
        // Needs a Button component on the same object.
        GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnButtonClicked);
    }

    public void OnButtonClicked() {
        DisplayActiveSprite();
        // The controller receives this button along with its category.
        dashboardCategorySelectionController.RefreshAgentPanelDemoImageAndCategoryButtons(currentDashBoardStoreCategoryButtonType, this);
    }

    public void DisplayActiveSprite() {
        // Needs an Image component on the same object.
        GetComponent<UnityEngine.UI.Image>().sprite = activeSprite;
    }

    public void DisplayInActiveSprite() {
        GetComponent<UnityEngine.UI.Image>().sprite = inActiveSprite;
    }

    /// <summary>
    /// Chooses the sprite pair by category, e.g. COLOR loads "Images/Template Files/agent store
    /// button/color-button-active". ASTRO_PATTERN uses the boy-button pair, and a type not listed
    /// leaves both sprites null.
    /// </summary>
    public void LoadActiveAndInActiveButtonsSprites() {
        if(currentDashBoardStoreCategoryButtonType == DashboardStoreCategoryButtonType.ASTRO_PATTERN) {
            activeSprite = Resources.Load<Sprite>(FILE_PATH + "boy-button-active");
            inActiveSprite = Resources.Load<Sprite>(FILE_PATH + "boy-button-inactive");
        } else if(currentDashBoardStoreCategoryButtonType == DashboardStoreCategoryButtonType.COLOR) {
            activeSprite = Resources.Load<Sprite>(FILE_PATH + "color-button-active");
            inActiveSprite = Resources.Load<Sprite>(FILE_PATH + "color-button-inactive");
        } else if (currentDashBoardStoreCategoryButtonType == DashboardStoreCategoryButtonType.GENDER) {
            activeSprite = Resources.Load<Sprite>(FILE_PATH + "gender-button-active");
            inActiveSprite = Resources.Load<Sprite>(FILE_PATH + "gender-button-inactive");
        } else if (currentDashBoardStoreCategoryButtonType == DashboardStoreCategoryButtonType.ICON) {
            activeSprite = Resources.Load<Sprite>(FILE_PATH + "icon-button-active");
            inActiveSprite = Resources.Load<Sprite>(FILE_PATH + "icon-button-inactive");
        } else if (currentDashBoardStoreCategoryButtonType == DashboardStoreCategoryButtonType.ROBOT) {
            activeSprite = Resources.Load<Sprite>(FILE_PATH + "robot-button-active");
            inActiveSprite = Resources.Load<Sprite>(FILE_PATH + "robot-button-inactive");
        } else if (currentDashBoardStoreCategoryButtonType == DashboardStoreCategoryButtonType.SPACE_SHIP) {
            activeSprite = Resources.Load<Sprite>(FILE_PATH + "ship-button-active");
            inActiveSprite = Resources.Load<Sprite>(FILE_PATH + "ship-button-inactive");
        } else if (currentDashBoardStoreCategoryButtonType == DashboardStoreCategoryButtonType.TURRET) {
            activeSprite = Resources.Load<Sprite>(FILE_PATH + "turret-button-active");
            inActiveSprite = Resources.Load<Sprite>(FILE_PATH + "turret-button-inactive");
        } else if (currentDashBoardStoreCategoryButtonType == DashboardStoreCategoryButtonType.VISOR) {
            activeSprite = Resources.Load<Sprite>(FILE_PATH + "visor-button-active");
            inActiveSprite = Resources.Load<Sprite>(FILE_PATH + "visor-button-inactive");
        }
    }
}
