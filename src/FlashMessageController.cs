using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows a message on the HUD's "FlashMessage" object (a TextMeshProUGUI on it or a child) and
/// hides it after displaySeconds of real time, so it also goes away during a pause. A new message
/// replaces the shown one and restarts the wait.
/// </summary>
public class FlashMessageController : MonoBehaviour
{
    public float displaySeconds = 6f;

    private GameObject flashMessage;
    private TextMeshProUGUI flashMessageLabel;
    private Coroutine hideCoroutine;

    private void Awake()
    {
        flashMessage = ReferenceManager.Instance.Find("FlashMessage");
        flashMessageLabel = flashMessage.GetComponentInChildren<TextMeshProUGUI>(true);
    }

    private void Start()
    {
        // A message sent from an earlier Start stays up.
        if (hideCoroutine == null)
        {
            flashMessage.SetActive(false);
        }
    }

    public void ShowMessage(string text)
    {
        flashMessageLabel.text = text;
        flashMessage.SetActive(true);
        if (hideCoroutine != null)
        {
            StopCoroutine(hideCoroutine);
        }
        hideCoroutine = StartCoroutine(HideMessage());
    }

    private IEnumerator HideMessage()
    {
        yield return new WaitForSecondsRealtime(displaySeconds);
        flashMessage.SetActive(false);
        hideCoroutine = null;
    }
}
