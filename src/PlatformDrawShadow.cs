/*
 * Keeps a shadow sprite under the object by raycasting to the Ground layer every few frames. The
 * shadow is placed at the hit point and fades as the object rises.
 */
using UnityEngine;

public class PlatformDrawShadow : MonoBehaviour {

    public GameObject shadow;
    public float yOriginOffset = 30;
    public int updateHowManyFrames = 20;
    private int updateCount = 0;
    private SpriteRenderer spriteRenderer;
    public bool isAngled = true;

    void Start() {
        spriteRenderer = shadow.GetComponent<SpriteRenderer>();
    }

    void Update() {
        if(shadow != null && shadow.activeInHierarchy) {
            // Because of the post-increment, the test passes only when the counter reaches 21 with
            // the default of 20, so the raycast runs once every 22 frames.
            if(updateCount++ > updateHowManyFrames) {
                updateCount = 0;
                Vector2 origin = new Vector2(gameObject.transform.position.x, gameObject.transform.position.y - yOriginOffset);
                RaycastHit2D raycast = Physics2D.Raycast(origin, new Vector2(isAngled ? 0.3f : 0f, -1), 10000f, 1 << LayerMask.NameToLayer("Ground"));
                if(raycast.collider != null) {
                    float distance = Mathf.Abs(raycast.point.y - this.transform.position.y);
                    distance = distance < 1 ? 1 : distance;
                    // Alpha is 100 divided by the distance, with the distance clamped to at least
                    // 1. For example, 200 units gives 0.5, and 100 units or less gives 1 or more.
                    spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, 1 / distance * 100f);
                    shadow.transform.position = new Vector2(raycast.point.x, raycast.point.y - yOriginOffset);
                    if(isAngled) {
                        shadow.transform.rotation = new Quaternion(shadow.transform.rotation.x, shadow.transform.rotation.y, 20, shadow.transform.rotation.w);
                    }
                } else {
                    // When no ground lies below, the shadow is hidden by setting its alpha to
                    // zero.
                    spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, 0);
                }
            }
        }
    }
}
