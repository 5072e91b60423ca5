/*
 * Moves a networked 2D jetpack player. On the owning client, each physics step turns input into
 * impulses, tilts the sprite toward its velocity and pushes the body back inside a box around the
 * main camera. On other clients, it eases toward the last state received. Position, sprite
 * rotation, local scale and velocity travel through the Photon serialize callback, and the
 * received position is pushed ahead by a third of the velocity. Disable stops boosting and
 * tilting; with reenable true it also blocks pickups and restores both after two real-time
 * seconds.
 */
using UnityEngine;

public class JetpackPartyPlayerMovement : MonoBehaviour, IPunObservable {

    // Dependencies
    private InputState inputState;
    private Rigidbody2D rigidBody2D;
    private PhotonView photonView;
    private JetpackPartyPowerupManager powerupManager;

    private bool isNegitiveXFlip;

    // Manage Boundaries 
    private float borderRight;
    private float borderLeft;
    private float borderTop;
    private float borderBottom;

    // Flags 
    private bool disabled;

    // Transforms
    private Transform playerSpriteImage;

    // Interpolation
    private Vector3 slavePosition = new Vector3(5000, 5000, 0f);
    private Quaternion slaveRotation = Quaternion.identity;
    private Vector2 slaveVelocity = Vector3.zero;
    private int MaxAngularVelocity = 120;

    /// <summary>
    /// Read through CanPickupItems; Disable(true) clears it and EnableRoutine sets it back.
    /// </summary>
    private bool canPickupItems = true;

    void Awake() {
        inputState = GetComponent<InputState>();
        rigidBody2D = GetComponent<Rigidbody2D>();
        photonView = GetComponent<PhotonView>();
        powerupManager = GetComponent<JetpackPartyPowerupManager>();
        // The PlayerSprite child is the part that RotatePlayer tilts, LerpParameters rotates and
        // OnPhotonSerializeView sends.
        playerSpriteImage = transform.Find("PlayerSprite").transform;
    }

    /// <summary>
    /// The box is fixed from the camera position at Start and is 2600 by 2000 units; for a camera
    /// at (0, 0), x is kept in [-1300, 1300] and y in [-1000, 1000].
    /// </summary>
    void Start() {
        borderRight = Camera.main.transform.position.x + 1300;
        borderLeft = Camera.main.transform.position.x - 1300;
        borderTop = Camera.main.transform.position.y + 1000;
        borderBottom = Camera.main.transform.position.y - 1000;
    }

    void FixedUpdate() {
        // Nothing moves, local or remote, until Photon reports a connection.
        if (!PhotonNetwork.connected) return;

        if (!photonView.isLocal) { 
            LerpParameters();
            return; 
		}

        BoostPlayer();
        RotatePlayer();
        RespectBoundaries();
    }

    private void RotatePlayer() {
        if (disabled) {
            return;
        }

        // Rotating the velocity by -90° about z makes the sprite's up axis follow the motion, e.g.
        // velocity (0, 5) gives a target right axis of (5, 0); inside FixedUpdate, Time.deltaTime
        // is the fixed step, so 0.02 s gives a blend of 0.16 per step.
        playerSpriteImage.right = Vector3.Lerp(
            playerSpriteImage.right,
            Quaternion.Euler(0f, 0, -90f) * rigidBody2D.velocity, 
            Time.deltaTime * 8f
        );
    }

    private void BoostPlayer() {
        if (disabled) {
            return;
        }

        // Only the sign of each axis counts, so any nonzero input adds a full 300 impulse every
        // physics step, and diagonal input adds one on both axes.
        if (inputState.verticalMag > 0f) {
            powerupManager.PlayJets();
            rigidBody2D.AddForce(new Vector2(0f, 300f), ForceMode2D.Impulse);
        } else if (inputState.verticalMag < 0f) {
            powerupManager.PlayJets();
            rigidBody2D.AddForce(new Vector2(0f, -300f), ForceMode2D.Impulse);
        }

        if (inputState.horizontalMag > 0f) {
            powerupManager.PlayJets();
            rigidBody2D.AddForce(new Vector2(300f, 0f), ForceMode2D.Impulse);
        } else if (inputState.horizontalMag < 0f) {
            powerupManager.PlayJets();
            rigidBody2D.AddForce(new Vector2(-300f, 0f), ForceMode2D.Impulse);
        }

        // Jets stop only when both axes are exactly zero.
        if (inputState.verticalMag == 0f && inputState.horizontalMag == 0f) {
            powerupManager.StopJets();
        }
    }

    /// <summary>
    /// Runs even while disabled. Past border+1000 the outward velocity component is flipped inward
    /// and halved; past the border an inward 1000 impulse is added each step. For x = borderRight +
    /// 1200 and vx = 400, vx becomes -200 and the impulse then follows.
    /// </summary>
    private void RespectBoundaries() {
        if (transform.position.x > borderRight + 1000) {
			rigidBody2D.velocity = new Vector2(
				-Mathf.Abs(rigidBody2D.velocity.x) * 0.5f, 
				rigidBody2D.velocity.y
			);
        } else if (transform.position.x < borderLeft - 1000) {
			rigidBody2D.velocity = new Vector2(
				Mathf.Abs(rigidBody2D.velocity.x) * 0.5f,
				rigidBody2D.velocity.y
            );
		}
    
        if (transform.position.y > borderTop + 1000) {
			rigidBody2D.velocity = new Vector2(
				rigidBody2D.velocity.x,
				-Mathf.Abs(rigidBody2D.velocity.y) * 0.5f
            );
        } else if (transform.position.y < borderBottom - 1000 ) {
			rigidBody2D.velocity = new Vector2(
				rigidBody2D.velocity.x,
				Mathf.Abs(rigidBody2D.velocity.y) * 0.5f
            );
		}
    
        if (transform.position.x > borderRight) {
            rigidBody2D.AddForce(new Vector2(-1000f, 0), ForceMode2D.Impulse);
        } else if (transform.position.x < borderLeft) {
            rigidBody2D.AddForce(new Vector2(1000f, 0), ForceMode2D.Impulse);
        }
    
        if (transform.position.y > borderTop) {
            rigidBody2D.AddForce(new Vector2(0, -1000f), ForceMode2D.Impulse);
        } else if (transform.position.y < borderBottom) {
            rigidBody2D.AddForce(new Vector2(0, 1000f), ForceMode2D.Impulse);
        }
    }

    private void LerpParameters() {
        // Gaps over 400 units snap at once; smaller ones close by Time.deltaTime * 3 per step.
        transform.position = Vector3.Distance(transform.position, slavePosition) > 400.0f 
            ? slavePosition 
            : Vector3.Lerp(transform.position, slavePosition, Time.deltaTime * 3.0f);

        playerSpriteImage.rotation = Quaternion.Lerp(playerSpriteImage.rotation, slaveRotation, Time.deltaTime * 10);

		// The body keeps simulating on remote clients, so its velocity is eased toward the sent
		// one as well.
		rigidBody2D.velocity = Vector2.Lerp(rigidBody2D.velocity, slaveVelocity, Time.deltaTime * 5);
	}

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
        if (stream.isWriting) {
			// Write order must match the read order below: position, rotation, scale, velocity.
			stream.SendNext(transform.position);
            stream.SendNext(playerSpriteImage.rotation);
            stream.SendNext(transform.localScale);
            stream.SendNext(rigidBody2D.velocity);
        } else {
            slavePosition = (Vector3)stream.ReceiveNext();
            slaveRotation = (Quaternion)stream.ReceiveNext();
			// Scale is applied directly, with no smoothing.
			transform.localScale = (Vector3)stream.ReceiveNext();
            slaveVelocity = (Vector2)stream.ReceiveNext();

            // Leads the target by a third of the velocity, e.g. velocity (300, 0) moves it 100
            // units along x.
            slavePosition.x += slaveVelocity.x / 3f;
            slavePosition.y += slaveVelocity.y / 3f;
        }
    }

    public bool IsDisabled() {
        return disabled;
    }

    public bool CanPickupItems() {
        return canPickupItems;
    }

    /// <summary>
    /// With reenable false, the player stays disabled until Enable is called and pickups are left
    /// unchanged; each call with true starts its own timer.
    /// </summary>
    public void Disable(bool reenable = true) {
        disabled = true;

        if(reenable) {
            canPickupItems = false;
            StartCoroutine(EnableRoutine());
        }

        powerupManager.StopJets();
    }

    public void Enable() {
        disabled = false;
    }

    private System.Collections.IEnumerator EnableRoutine() {
        // Real-time wait, so it is not affected by Time.timeScale.
        yield return new WaitForSecondsRealtime(2);

        canPickupItems = true;

        Enable();
    }
}
