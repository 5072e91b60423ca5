using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fills the store's item panel ("AgentUnlockablesButtonsPanel") with one button per unlockable of
/// the chosen category that is not hidden from the store. Each button is a clone of the prefab
/// Resources "Prefabs/AgentStoreUnlockableButton" (a Button with children BG_Prize/Price,
/// BG_Name/Name, SelectedFrame and UISelector) given the store button controller of the
/// category's uid.
/// </summary>
public class DashboardAgentStoreUnlockablesItemController : MonoBehaviour
{
    private static readonly Dictionary<string, Type> buttonControllers = new Dictionary<string, Type>
    {
        { "COLOR", typeof(AgentStorePrimaryColorButtonController) },
        { "ICON", typeof(AgentStoreIconButtonController) },
        { "VISOR", typeof(AgentStoreVisorButtonController) },
        { "ASTROPATTERN", typeof(AgentStoreAstroPatternButtonController) },
        { "PATTERN", typeof(AgentStorePatternButtonController) },
        { "BOTPATTERN", typeof(AgentStoreBotPatternButtonController) },
        { "SHIPPATTERN", typeof(AgentStoreShipPatternButtonController) },
        { "TURRETPATTERN", typeof(AgentStoreTurretPatternButtonController) }
    };

    private AgentStoreUnlockables agentStoreUnlockables;
    private AgentStoreUnlockableCategory agentStoreUnlockableCategory;
    private GameObject buttonPrefab;
    private GameObject buttonsPanel;
    private readonly List<AgentStoreUnlockableButtonBase> buttons = new List<AgentStoreUnlockableButtonBase>();
    private bool hasPopulated;

    private void Awake()
    {
        agentStoreUnlockables = Resources.Load<AgentStoreUnlockables>("ScriptableObjects/AgentStoreUnlockables");
        agentStoreUnlockableCategory = Resources.Load<AgentStoreUnlockableCategory>("ScriptableObjects/AgentStoreUnlockableCategories");
        buttonPrefab = Resources.Load<GameObject>("Prefabs/AgentStoreUnlockableButton");
        buttonsPanel = ReferenceManager.Instance.Find("AgentUnlockablesButtonsPanel");
    }

    /// <summary>
    /// A null or unknown category (the gender tab) leaves the panel empty.
    /// </summary>
    public void populate(string categoryId)
    {
        hasPopulated = true;
        foreach (AgentStoreUnlockableButtonBase button in buttons)
        {
            Destroy(button.gameObject);
        }
        buttons.Clear();

        Type controllerType;
        if (string.IsNullOrEmpty(categoryId)
            || !buttonControllers.TryGetValue(agentStoreUnlockableCategory.GetCatergoryNameByID(categoryId), out controllerType))
        {
            return;
        }

        foreach (Unlockable unlockable in agentStoreUnlockables.GetUnlockablesByCategoryID(categoryId))
        {
            if (string.Equals(unlockable.hidden_from_store, "true", StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }
            GameObject buttonObject = Instantiate(buttonPrefab, buttonsPanel.transform);
            // Shown before the controller is added, so its Awake finds the children at once.
            buttonObject.SetActive(true);
            AgentStoreUnlockableButtonBase button = (AgentStoreUnlockableButtonBase)buttonObject.AddComponent(controllerType);
            button.Init(unlockable);
            buttons.Add(button);
        }
    }

    /// <summary>
    /// Every label is refreshed, as equipping one item unequips another of its category.
    /// </summary>
    public void UpdateButtonsStatus(Unlockable unlockable)
    {
        foreach (AgentStoreUnlockableButtonBase button in buttons)
        {
            button.UpdateStatus();
        }
    }

    /// <summary>
    /// The first opening shows the astronaut patterns, the tab selected by default; later openings
    /// keep the category last shown.
    /// </summary>
    public void PopulateUnlockableButtonsWhenFirstAgentPanelOpened()
    {
        if (!hasPopulated)
        {
            populate(agentStoreUnlockableCategory.GetUnlockableCategoryByUID("ASTROPATTERN").id);
        }
    }
}
