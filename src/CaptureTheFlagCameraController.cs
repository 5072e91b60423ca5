using UnityEngine;

/// <summary>
/// The Capture the Flag camera: it shows the arena at initialCameraSize, follows the local robot once
/// SetPlayer has given it, and StartZoom (when the round starts) zooms in to finalCameraSize.
/// </summary>
public class CaptureTheFlagCameraController : MonoBehaviour
{
    public float followSpeed = 5f;
    public float zoomSeconds = 2f;

    private Camera followingCamera;
    private Transform player;
    private float zoomTime = -1f;

    private void Start()
    {
        followingCamera = GetComponent<Camera>();
        if (followingCamera == null)
        {
            followingCamera = Camera.main;
        }
        followingCamera.orthographicSize = CaptureTheFlagGlobalVariables.Instance.initialCameraSize;
    }

    public void SetPlayer(Transform player)
    {
        this.player = player;
    }

    public void StartZoom()
    {
        zoomTime = 0f;
    }

    private void LateUpdate()
    {
        if (player != null)
        {
            Vector3 target = new Vector3(player.position.x, player.position.y, transform.position.z);
            transform.position = Vector3.Lerp(transform.position, target, Mathf.Min(1f, followSpeed * Time.deltaTime));
        }
        if (zoomTime >= 0f && zoomTime < zoomSeconds)
        {
            zoomTime = Mathf.Min(zoomSeconds, zoomTime + Time.deltaTime);
            followingCamera.orthographicSize = Mathf.Lerp(CaptureTheFlagGlobalVariables.Instance.initialCameraSize,
                CaptureTheFlagGlobalVariables.Instance.finalCameraSize, zoomTime / zoomSeconds);
        }
    }
}
