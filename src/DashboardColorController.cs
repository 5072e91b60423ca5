/*
 * Tints the Image on this GameObject with the player's equipped primary color each time the object
 * is enabled, using unlockable data loaded from Resources in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class DashboardColorController : MonoBehaviour
{
    private AgentStoreUserEquipUnlockables agentStoreUserEquipUnlockables;
    private AgentStoreUnlockables agentStoreUnlockables;

    public void Awake()
    {
        agentStoreUserEquipUnlockables = Resources.Load<AgentStoreUserEquipUnlockables>("ScriptableObjects/AgentStoreUseEquipUnlockables");
        agentStoreUnlockables = Resources.Load<AgentStoreUnlockables>("ScriptableObjects/AgentStoreUnlockables");
    }

    public void OnEnable()
    {
        SetupColor();
    }

    public void SetupColor()
    {
        Color tempColor;
        // Prepends '#' so the stored hex string matches the HTML color format that
        // TryParseHtmlString reads.
        ColorUtility.TryParseHtmlString("#" + agentStoreUserEquipUnlockables.GetPrimaryColor(), out tempColor);
        GetComponent<Image>().color = tempColor;
    }
}
