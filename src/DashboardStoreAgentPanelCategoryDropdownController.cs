/*
 * Drives the agent store category dropdown on the dashboard. On wake it fills the dropdown from
 * the category asset and announces the category shown. Each later selection activates the matching
 * preview object and announces the new category. Announcements go through a dispatcher asset as an
 * Unlockable that carries only a category id, which is found by mapping the caption text to a UID
 * through a fixed name table.
 */
using UnityEngine;
using UnityEngine.UI;

public class DashboardStoreAgentPanelCategoryDropdownController : MonoBehaviour {
	private AgentStoreUnlockableCategory agentStoreUnlockableCatagories;
    private DashboardAgentStoreEventDispatcher dashBoardAgentStoreEvent;
    private Dropdown agentstoreDropdown;
    /// <summary>
    /// Preview objects assigned in the inspector; after each selection exactly one of the five is
    /// active.
    /// </summary>
    public GameObject agent;
    public GameObject icon;
    public GameObject spaceShip;
    public GameObject robot;
    public GameObject turret;

	void Awake () {
        dashBoardAgentStoreEvent=Resources.Load<DashboardAgentStoreEventDispatcher>("ScriptableObjects/DashboardAgentSpwanerEvent");
		agentStoreUnlockableCatagories = Resources.Load<AgentStoreUnlockableCategory>("ScriptableObjects/AgentStoreUnlockableCategories");
        agentstoreDropdown = gameObject.GetComponent<Dropdown>();
        // The listener ignores the value argument and reads the dropdown's caption text instead.
        agentstoreDropdown.onValueChanged.AddListener(delegate {
            DropdownValueChanged(agentstoreDropdown);
        });
        PopulateDropdownlist();
	}

    private void PopulateDropdownlist() {
        // After the options are added, the caption shows the selected option, whose name is mapped
        // to a UID and then to the category's id.
        agentstoreDropdown.AddOptions(agentStoreUnlockableCatagories.GetUnlockableCategoriesName());
        Unlockable _temp=new Unlockable();
        string _UID=GetCategoryUidByName(agentstoreDropdown.captionText.text);
        _temp.unlockable_category_id=agentStoreUnlockableCatagories.GetUnlockableCategoryByUID(_UID).id;
        // Raised by hand so that listeners learn the initial category without waiting for a user
        // selection.
        dashBoardAgentStoreEvent.Raise(_temp);
    }

    private void DropdownValueChanged(Dropdown change){
        // Captions are compared as exact, case-sensitive display names.
        if(change.captionText.text.Equals("Astronaut Pattern")){
            icon.SetActive(false);
            agent.SetActive(true);
            spaceShip.SetActive(false);
            robot.SetActive(false);
            turret.SetActive(false);
        }
        else if(change.captionText.text.Equals("Robot Pattern")){
            robot.SetActive(true);
            icon.SetActive(false);
            agent.SetActive(false);
            spaceShip.SetActive(false);
            turret.SetActive(false);   
        }
        else if(change.captionText.text.Equals("Ship Pattern")){
            spaceShip.SetActive(true);
            robot.SetActive(false);
            icon.SetActive(false);
            agent.SetActive(false);
            turret.SetActive(false);
        }
        else if(change.captionText.text.Equals("Turret Pattern")){
            turret.SetActive(true);
            spaceShip.SetActive(false);
            icon.SetActive(false);
            robot.SetActive(false);
            agent.SetActive(false);
        }
        else if(change.captionText.text.Equals("Icon")){
            icon.SetActive(true);
            spaceShip.SetActive(false);
            turret.SetActive(false);
            robot.SetActive(false);
            agent.SetActive(false);
        }
        else{
            // Any other caption, such as Visor Color or Primary Color, falls back to showing the
            // astronaut preview.
            agent.SetActive(true);
            turret.SetActive(false);
            spaceShip.SetActive(false);
            robot.SetActive(false);
            icon.SetActive(false);
        }
        // This is the same announcement made at startup, now for the newly chosen caption.
        Unlockable _temp=new Unlockable();
        string _UID=GetCategoryUidByName(agentstoreDropdown.captionText.text);
        _temp.unlockable_category_id=agentStoreUnlockableCatagories.GetUnlockableCategoryByUID(_UID).id;
        dashBoardAgentStoreEvent.Raise(_temp);
        Debug.Log(" IDD "+change.captionText.text);
    }

    /// <summary>
    /// Maps display names to category UIDs by exact match; for example, "Robot Pattern" yields
    /// BOTPATTERN. Names not in the table return string.Empty.
    /// </summary>
    public string GetCategoryUidByName(string categoryName){
        if(categoryName.Equals("Astronaut Pattern"))
            return "ASTROPATTERN";
        else if(categoryName.Equals("Icon"))
            return "ICON";
        else if(categoryName.Equals("Robot Pattern"))
            return "BOTPATTERN";
        else if(categoryName.Equals("Turret Pattern"))
            return "TURRETPATTERN";
        else if(categoryName.Equals("Visor Color"))
            return "VISOR";
        else if(categoryName.Equals("Primary Color"))
            return "COLOR";
        else if(categoryName.Equals("Ship Pattern"))
            return "SHIPPATTERN";
        return string.Empty;
    }


}
