using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Logs the student out after a stretch of real time with no key, click or mouse movement, so a
/// shared computer is not left signed in. The secret panel code NOLOGOUT sets disabled.
/// </summary>
public class AutoLogoutController : Singleton<AutoLogoutController>
{
    private const float IdleSecondsBeforeLogout = 15 * 60;

    [HideInInspector]
    public bool disabled;

    private float lastActivityTime;
    private Vector3 lastMousePosition;

    void Update()
    {
        if (Input.anyKey || Input.mousePosition != lastMousePosition
            || disabled || SceneManager.GetActiveScene().name == SceneLoader.LoginScene)
        {
            lastMousePosition = Input.mousePosition;
            lastActivityTime = Time.realtimeSinceStartup;
        }
        else if (Time.realtimeSinceStartup - lastActivityTime > IdleSecondsBeforeLogout)
        {
            lastActivityTime = Time.realtimeSinceStartup;
            SceneLoader.Instance.Logout();
        }
    }
}
