/*
 * Shows a sliding alert banner built from scene objects looked up through ReferenceManager in
 * Awake. ShowNotification fills the title and description labels and starts a coroutine that
 * slides the blur panel down to a target marker. Clicking the panel grows its height. Clicking the
 * close button shrinks it back to the collapsed height and then slides it up out of view.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AlertPanelController : MonoBehaviour
{
    GameObject alertPanelContainer;
    GameObject alertBlurPanel;
    RectTransform alertBlurTransform;
    RectTransform alertBlurTargetTransform;
	Button alertPanelButton;
	Button alertPanelCloseButton;
	TextMeshProUGUI alertTitleLabel;
	TextMeshProUGUI alertDescriptionLabel;
	string alertTitle;
	string alertDescription;
	int alertWindowHeightExpanded = 400;
	int alertWindowHeightCollapsed = 55;
	float alertWindowHiddenY = 100;
	float alertWindowVisibleY = -30;

	void Awake()
	{

        alertBlurPanel = ReferenceManager.Instance.Find("AlertBlurPanel");
        alertBlurTransform = alertBlurPanel.GetComponent<RectTransform>();

        alertBlurTargetTransform = ReferenceManager.Instance.Find("AlertBlurPanelTarget").GetComponent<RectTransform>();

        alertPanelContainer = ReferenceManager.Instance.Find("AlertPanelContainer");
		alertTitleLabel = ReferenceManager.Instance.Find("AlertTitleLabel").GetComponent<TextMeshProUGUI>();  
		alertDescriptionLabel = ReferenceManager.Instance.Find("AlertDescriptionLabel").GetComponent<TextMeshProUGUI>();

		// The panel's starting world y is recorded as the hidden position.
		alertWindowHiddenY = alertBlurPanel.transform.position.y;
		alertWindowVisibleY = alertWindowHiddenY - 29;

		alertPanelButton = ReferenceManager.Instance.Find("AlertPanel").GetComponent<Button>();
		alertPanelCloseButton = ReferenceManager.Instance.Find("AlertPanelCloseButton").GetComponent<Button>();

		// The panel starts at the collapsed height of 55, so the first click on it grows it toward
		// 400.
		alertBlurTransform.sizeDelta = new Vector2(alertBlurTransform.sizeDelta.x,  alertWindowHeightCollapsed);
		alertPanelButton.onClick.AddListener(() => { StartCoroutine(ExpandAlert()); });
		alertPanelCloseButton.onClick.AddListener(() => { StartCoroutine(RemoveAlert()); });
    }

	void Start()
	{
		
	}

	public void ShowNotification(string title, string description)
	{

		// A null or empty title hides the whole container instead of showing an alert.
		if (title != null && title.Length > 0)
		{
			alertTitle = title;
			alertDescription = description;

			alertPanelContainer.SetActive(true);
			alertTitleLabel.text = alertTitle;
			alertDescriptionLabel.text = alertDescription;

			StartCoroutine(ShowPanel());
		}
		else
		{
			alertPanelContainer.SetActive(false);
		}
	}

	IEnumerator ShowPanel()
    {
        print("SHWO PANEL!!!!");
        // This first delay uses scaled time, while the slide steps below use real time and so
        // ignore Time.timeScale.
        yield return new WaitForSeconds(1f);
        print(alertBlurPanel.transform.position.y.ToString() + "/" + alertBlurTargetTransform.transform.position.y.ToString());
        // The target's y is read again on each step, and moves of 6 can stop up to 5 units below
        // it.
        while (alertBlurPanel.transform.position.y > alertBlurTargetTransform.transform.position.y){
            alertBlurPanel.transform.position = new Vector2(alertBlurPanel.transform.position.x, alertBlurPanel.transform.position.y - 6);
            yield return new WaitForSecondsRealtime(0.005f);
        }
        yield return new WaitForEndOfFrame();
    }

	IEnumerator ExpandAlert()
	{

		// Starting from 55, this takes 35 steps of 10 and ends at 405, not 400.
		while(alertBlurTransform.sizeDelta.y < alertWindowHeightExpanded)
		{

			alertBlurTransform.sizeDelta = new Vector2(alertBlurTransform.sizeDelta.x, alertBlurTransform.sizeDelta.y + 10);
			yield return new WaitForSecondsRealtime(0.005f);
		}
        yield return new WaitForEndOfFrame();
	}

	IEnumerator RemoveAlert()
	{
		// Starting from 405, this shrinks back to exactly 55.
		while (alertBlurTransform.sizeDelta.y > alertWindowHeightCollapsed)
		{
			alertBlurTransform.sizeDelta = new Vector2(alertBlurTransform.sizeDelta.x, alertBlurTransform.sizeDelta.y - 10);
			yield return new WaitForSecondsRealtime(0.005f);
		}

        // The 500-unit rise takes 84 steps of 6 and ends 504 units above the start.
        float newPosition = alertBlurPanel.transform.position.y + 500;
        while (alertBlurPanel.transform.position.y < newPosition ){
            alertBlurPanel.transform.position = new Vector2(alertBlurPanel.transform.position.x, alertBlurPanel.transform.position.y + 6);
            yield return new WaitForSecondsRealtime(0.005f);
        }
        yield return new WaitForEndOfFrame();
	}


}
