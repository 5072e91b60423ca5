using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The store's gender tab ("DashboardGenderSelectionPanel"): its children "BoyButton" and
/// "GirlButton" set the student's gender, redraw the astronaut preview and the profile avatar
/// through the gender-change events, and save the student.
/// </summary>
public class DashboardGenderSelectionController : MonoBehaviour
{
    private void Awake()
    {
        transform.Find("BoyButton").GetComponent<Button>().onClick.AddListener(() => SetGender(false));
        transform.Find("GirlButton").GetComponent<Button>().onClick.AddListener(() => SetGender(true));
    }

    private void SetGender(bool isGirl)
    {
        Singleton<Data>.Instance.currentStudent.is_girl = isGirl;
        Resources.Load<DashboardAgentStoreEventDispatcher>("ScriptableObjects/DashboardAgentGenderChangeEvent").Raise(new Unlockable());
        Resources.Load<DashboardAgentStoreEventDispatcher>("ScriptableObjects/DashboardAvatarGenderChangeEvent").Raise(new Unlockable());
        Singleton<RequestHandler>.Instance.SubmitStudent(StudentSaved);
    }

    private void StudentSaved(bool isSuccess, string message, int statusCode)
    {
        if (!isSuccess)
        {
            Singleton<JavaScriptCommunicator>.Instance.CacheStep("Gender  -:-" + message + "  Code : " + statusCode);
        }
    }
}
