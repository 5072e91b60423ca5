/*
 * Shows and hides the pause overlay and a short-lived "pause denied" label. Awake caches both
 * objects through ReferenceManager and fills the menu's text from LocalizationManager, in upper
 * case. Start hides both so the scene opens unpaused. The pause menu opens only when the
 * IEventController reports that the game is not over.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class PauseMenuController : MonoBehaviour
{    
    private GameObject pauseMenu;
    private GameObject pauseDeniedLabel;
    private IEventController eventController;
    private TextMeshProUGUI pauseTitle;

    private void Awake()
    {
        eventController = GameObject.FindGameObjectWithTag("EventController").GetComponent(typeof(IEventController)) as IEventController;
        pauseMenu = ReferenceManager.Instance.Find("PauseMenuBlur");
        pauseDeniedLabel = ReferenceManager.Instance.Find("PauseDeniedLabel");

        // Texts are set once in Awake, so a language change afterwards does not update them.
        ReferenceManager.Instance.Find("PausedLabel").GetComponent<TextMeshProUGUI>().text = 
            LocalizationManager.Instance.GetCurrentTranslation("PauseMenuInfo").ToUpper();    

        ReferenceManager.Instance.Find("PausedResumeButtonLabel").GetComponent<TextMeshProUGUI>().text = 
            LocalizationManager.Instance.GetCurrentTranslation("Resume").ToUpper();  
        ReferenceManager.Instance.Find("PausedMainMenuButtonLabel").GetComponent<TextMeshProUGUI>().text = 
            LocalizationManager.Instance.GetCurrentTranslation("Dashboard").ToUpper();  
        ReferenceManager.Instance.Find("PausedLogoutButtonLabel").GetComponent<TextMeshProUGUI>().text = 
            LocalizationManager.Instance.GetCurrentTranslation("Logout").ToUpper();  
    }

    private void Start()
    {
        // Hidden in Start, after Awake has looked them up, so the lookups work while the objects
        // are still active.
        pauseMenu.SetActive(false);
        pauseDeniedLabel.SetActive(false);
    }

    public void ShowPauseMenu()
    {
        // Pausing after the game has ended does nothing.
        if (!eventController.IsGameOver())
        {
            pauseMenu.SetActive(true);
        }
    }

    public void HidePauseMenu()
    {
        pauseMenu.SetActive(false);
    }

    public void ShowPauseDenied()
    {
        pauseDeniedLabel.SetActive(true);
        // Each call starts its own timer, so with repeated calls the earliest timer hides the
        // label.
        StartCoroutine(HidePauseDeniedLabel());    
    }

    IEnumerator HidePauseDeniedLabel()
    {
        // Real time is used so the label still hides when a pause stops scaled game time.
        yield return new WaitForSecondsRealtime(3.0f);
        pauseDeniedLabel.SetActive(false);
    }
}
