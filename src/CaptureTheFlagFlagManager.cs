using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// One team's flag (CaptureTheFlagFlagA/B, a collider on layer "Flag"). Only the master moves it; the
/// move goes into the room property "flag_X_position", so every client places the flag in Refresh,
/// which runs on every room-property change. A picked-up flag is hidden and cannot be touched.
/// </summary>
public class CaptureTheFlagFlagManager : MonoBehaviour
{
    public string flagTeam = "A";
    public bool interactalbe = true;
    public bool onBase = true;

    private Vector3 basePosition;

    private void Awake()
    {
        basePosition = transform.position;
    }

    public void Refresh()
    {
        Hashtable properties = PhotonNetwork.room.CustomProperties;
        bool pickedUp = true.Equals(properties["flag_" + flagTeam + "_picked_up"]);
        object position = properties["flag_" + flagTeam + "_position"];

        transform.position = position is Vector3 ? (Vector3)position : basePosition;
        onBase = transform.position == basePosition;
        interactalbe = !pickedUp;
        foreach (SpriteRenderer spriteRenderer in GetComponentsInChildren<SpriteRenderer>(true))
        {
            spriteRenderer.enabled = !pickedUp;
        }
    }

    public void MoveToBase()
    {
        MoveToCustomPosition(basePosition);
    }

    /// <summary>
    /// A flag dropped by a stomped carrier lies where the stomp happened.
    /// </summary>
    public void MoveToCustomPosition(Vector3 position)
    {
        Hashtable properties = new Hashtable();
        properties.Add("flag_" + flagTeam + "_position", position);
        PhotonNetwork.room.SetCustomProperties(properties);
    }
}
