/*
 * Runs the timer that forces a question on the local player. After gameStarted is set, Update
 * counts timeLeft down from the configured delay and shows the remaining share on the energy bar.
 * When the timer runs out, it starts one question through the event controller. QuestionCorrect
 * resets the timer, and QuestionEnded allows another forced question.
 */
using UnityEngine;
using UnityEngine.UI;

public class CaptureTheFlagQuestionButtonController : MonoBehaviour {

  private Button questionButton;
  private CaptureTheFlagEventController eventController;
  private InfoController infoController;

  private CaptureTheFlagPlayerManager controllingPlayerManager;

  private float timeLeft;
  private float questionDelay = 50.0f;
  private bool isQuestionEnded = true;

  public bool gameOver = false;
  public bool gameStarted = false;

  void Awake(){
    eventController = GameObject.FindGameObjectWithTag ("EventController").GetComponent<CaptureTheFlagEventController>();
    if (eventController == null) {
      Debug.LogError ("eventcontroller is null");
    }

		questionButton = ReferenceManager.Instance.Find("QuestionButton").GetComponent<Button>();
    infoController = ReferenceManager.Instance.Find ("CTFHUD").GetComponent<InfoController> ();

    // The button and the timer both go through eventController.QuestionStarted.
    questionButton.onClick.AddListener (() => {eventController.QuestionStarted();});
  }

  void Start(){
    // The 50-second field initialiser is replaced here by the global setting.
    questionDelay = Singleton<CaptureTheFlagGlobalVariables>.Instance.questionDelayTime;
    timeLeft = questionDelay;
    infoController.ShowEnergyBar ();
  }

  public void SetPlayerManager(CaptureTheFlagPlayerManager playerManager){
    controllingPlayerManager = playerManager;
  }

	public void SetQuestionButtonVisible(bool visible){
		questionButton.gameObject.SetActive(visible);
	}

  public void QuestionStarted(){
    controllingPlayerManager.ShowQuestionIcon ();
  }

  public void QuestionEnded(){
    isQuestionEnded = true;
    controllingPlayerManager.HidePlayerThinkingIcon ();
  }

  public void QuestionCorrect(){
    timeLeft = questionDelay;
    controllingPlayerManager.HidePlayerThinkingIcon ();
  }

  void Update(){
    if(!gameStarted){
      return;
    }

    if(gameOver){
      // Disabling the component stops Update from running at all after the game ends.
      this.enabled = false;
      return;
    }

    timeLeft -= Time.deltaTime;

    if (timeLeft < 0) {
      // isQuestionEnded makes sure only one question is triggered while the timer stays below
      // zero. If a question ends without QuestionCorrect, the timer is still negative, so the next
      // frame starts another question at once.
      if (isQuestionEnded) {
        isQuestionEnded = false;
        eventController.QuestionStarted ();
      }
    } else {
      // For example, 25 seconds left of a 50-second delay gives 50 percent. The bar is not updated
      // while timeLeft is negative.
      float percentDone = (timeLeft / (float)questionDelay) * 100.0f;
      infoController.SetEnergyBarPercent (percentDone);
    }
  }
}
