/*
 * Turns keyboard input on the login screen into actions: Tab moves from the student ID field to
 * the password field, and Return or keypad Enter calls LoginTriggered on the login controller.
 * Start must run before Update, because it looks up both fields and the controller through
 * ReferenceManager.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InputTabController : MonoBehaviour
{
    private EventSystem system;
    private InputField inputPasswordField, inputStudentIDField;
    private LoginController loginController;
    private bool isEnterPressed;

    // Use this for initialization
    void Start()
    {
        system = EventSystem.current;
        inputPasswordField = ReferenceManager.Instance.Find("PasswordInputField").GetComponent<InputField>();
        inputStudentIDField = ReferenceManager.Instance.Find("StudentIDInputField").GetComponent<InputField>();
        loginController = ReferenceManager.Instance.Find("LoginHud").GetComponent<LoginController>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            if (inputStudentIDField != null && inputPasswordField != null)
            {
                if (inputStudentIDField.isFocused)
                {
                    // A synthetic pointer click gives the password field focus, as if the user had
                    // clicked it.
                    inputPasswordField.OnPointerClick(new PointerEventData(system));
                }
            }
        }

        //Workaround: We find an alternative which always triggers one response instead of two responses.
        if (!isEnterPressed)
        {
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                loginController.LoginTriggered();
                // Latching here means a held key fires the login only once.
                isEnterPressed = true;
            }
        }
        else if (!Input.GetKey(KeyCode.Return) && !Input.GetKey(KeyCode.KeypadEnter))
        {
            // The latch clears only when neither Enter key is held, so the next press can fire
            // again.
            isEnterPressed = false;
        }
    }
}
