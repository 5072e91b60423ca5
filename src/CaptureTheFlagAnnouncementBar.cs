/*
 * Shows one announcement line in the HUD and fades it out after a set delay. Awake caches the
 * starting colours, and Reset restores them. SetAnnouncementContent sets the text and starts a
 * coroutine that waits, then has iTween animate the text alpha to zero. When the fade ends, the
 * bar deactivates itself and asks the announcement manager to show the next queued entry, if any.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
using TMPro;

public class CaptureTheFlagAnnouncementBar : MonoBehaviour {

  public TextMeshProUGUI notificationText;
  public ProceduralImage background;
  public ProceduralImage border;

  public Color notificationTextDefaultColor;
  public Color backgroundDefaultColor;
  public Color borderDefaultColor;

  CaptureTheFlagAnnouncementManager notificationManager;

  /// <summary>
  /// The colours are captured here, before any fade runs, so that Reset can later bring back the
  /// full alpha that FadeOutUpdate drives to zero.
  /// </summary>
  void Awake(){
    notificationManager = FindObjectOfType<CaptureTheFlagAnnouncementManager>();
    notificationTextDefaultColor = notificationText.color;
    backgroundDefaultColor = background.color;
    borderDefaultColor = border.color;
  }

  /// <summary>
  /// Call this before reusing the bar, or the text keeps the zero alpha left by the last fade.
  /// </summary>
  public void Reset(){
    notificationText.color = notificationTextDefaultColor;
    background.color = backgroundDefaultColor;
    border.color = borderDefaultColor;
  }

  public void SetAnnouncementContent(string _notificationText, float notificationTimeOut){
    notificationText.text = _notificationText;
    StartCoroutine (FadeOutNotification (notificationTimeOut));
  }

  private IEnumerator FadeOutNotification(float displayTime){
    yield return new WaitForSeconds (displayTime);
    // iTween calls FadeOutUpdate and OnCompleteFade by their string names on this GameObject, so
    // renaming those methods silently stops the fade updates and the queue hand-off. The fade runs
    // from the current alpha to 0 over 3 seconds.
    iTween.ValueTo(this.gameObject, iTween.Hash("from", notificationText.color.a, "to", 0f, "time", 3f, "onupdatetarget", this.gameObject,
      "onupdate", "FadeOutUpdate", "easetype", iTween.EaseType.easeOutSine, "oncomplete", "OnCompleteFade", "oncompletetarget", this.gameObject));
    yield return null;
  }

  void FadeOutUpdate(float newValue){
    if (notificationText != null) {
      notificationText.color = new Color (notificationText.color.r, notificationText.color.g, notificationText.color.b, newValue);
    }
  }

  void OnCompleteFade(){
    this.gameObject.SetActive (false);
    // The queue is served oldest-first: entry 0 is shown, then removed. Nothing is dequeued while
    // the manager's object is inactive.
    if (notificationManager.gameObject.activeInHierarchy && notificationManager.waitingAnnouncements.Count > 0) {
      notificationManager.ShowAnnouncement (notificationManager.waitingAnnouncements [0].announcementText, notificationManager.waitingAnnouncements [0].announcementTimeOut);
      notificationManager.waitingAnnouncements.RemoveAt (0);
    }
  }
}
