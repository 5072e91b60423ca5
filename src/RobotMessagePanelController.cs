/*
 * Drives a modal message panel: Awake finds the panel, its text label and OK button by name
 * through ReferenceManager, and wires the button to Hide. Hide tells the DashboardController on
 * the same GameObject before it deactivates the panel.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class RobotMessagePanelController : MonoBehaviour
{
    GameObject panel;
    TextMeshProUGUI label;
    Button button;
    DashboardController dashboardController;

    void Awake()
    {
        panel = ReferenceManager.Instance.Find("RobotMessagePanel");
        label = ReferenceManager.Instance.Find("RobotMessageText").GetComponent<TextMeshProUGUI>();
        button = ReferenceManager.Instance.Find("RobotMessageOkButton").GetComponent<Button>();
        button.onClick.AddListener(() => { Hide(); });
        // A DashboardController must sit on this same GameObject, because Hide calls it every time
        // the OK button is pressed.
        dashboardController = GetComponent<DashboardController>();
    }

    public void Hide()
    {
        dashboardController.RobotMessageControllerOkPressed();
        panel.SetActive(false);
    }

    public void Show()
    {
        panel.SetActive(true);
    }

    public void SetMessage(string text)
    {
        label.text = text;
    }

}
