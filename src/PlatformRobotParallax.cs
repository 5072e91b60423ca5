/*
 * Scrolls this mesh's texture sideways in step with the player's horizontal velocity.
 */
using UnityEngine;

public class PlatformRobotParallax : MonoBehaviour
{
    public float factor = 1f;
    private GameObject player;
    private Material material;
    private Transform transform;
    private Rigidbody2D body;

    private void Awake()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        material = GetComponent<MeshRenderer>().material;
        transform = player.transform;
        body = player.GetComponent<Rigidbody2D>();
    }

    private void Update()
    {
        if (body != null && body.gameObject != null && body.gameObject.activeInHierarchy) {
            // The offset grows per frame, not per second. At velocity 1500, factor 1 and time
            // scale 1 it advances 0.05 each frame. The y offset is held at 0.
            material.mainTextureOffset = new Vector2(material.mainTextureOffset.x + body.velocity.x * factor / 30000f * Time.timeScale, 0);
        }
    }
}
