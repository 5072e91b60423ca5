/*
 * Shows, hides and sets the text of a smaller message panel whose object and label are found by
 * name in Awake, so these methods need Awake to have run first.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class RobotMessagePanelControllerSmall : MonoBehaviour
{

    GameObject panel;
    TextMeshProUGUI label;
    Button button;

    void Awake()
    {
        panel = ReferenceManager.Instance.Find("RobotMessageSmall");
        label = ReferenceManager.Instance.Find("RobotMessageSmallText").GetComponent<TextMeshProUGUI>();
    }

    public void Hide()
    {
        panel.SetActive(false);
    }

    public void Show()
    {
        panel.SetActive(true);
    }

    public void SetMessate(string text)
    {
        label.text = text;
    }
}
