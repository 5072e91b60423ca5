/*
 * Drives a networked 2D robot avatar in which only the master client runs physics, using input
 * values pushed in through SetNetworkInputStates, while every other client eases toward the state
 * the master sends. SetControllingPlayer has to run first. It caches components, reads tuning
 * values from the global variables, sets the starting facing and raises readyForGame, which gates
 * FixedUpdate, serialization and the setters. On the master, FixedUpdate calls MovePlayer,
 * UpdateBounds and RotatePlayer in that order. OnPhotonSerializeView writes position, sprite
 * scale, velocity, grounded, gravity scale and a toggle, and receivers store these for
 * LerpParameters. A boost lasts one second and then a coroutine clears both boost flags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class CaptureTheFlagPlayerMovement : MonoBehaviour, IPunObservable {

	private PhotonView photonView;
	private CaptureTheFlagPowerupManager powerupManager;
	private CaptureTheFlagPlayerManager playerManager;
	private TextMeshPro playerIDLabel;
	private CaptureTheFlagInputStateManager inputStateManager;

	public GameObject cameraTarget;
	public AudioClip[] jumpClips;
	public AudioClip boostClip;
	public ParticleSystem jumpSystem;
	public ParticleSystem speedPowerupSystem;

	private AudioSource audioSource;

	private Vector3 originalPosition;

	private Rigidbody2D body2d;
	private PolygonCollider2D collider2d;
	/// <summary>
	/// Last position received from the stream; until the first update arrives it keeps this start
	/// value, and LerpParameters snaps to it outright because it is more than 3000 units away.
	/// </summary>
	private Vector3 slavePosition = new Vector3(5000,5000);
	private Vector2 slaveVelocity = Vector2.zero;
	private bool isNegitiveXFlip;
	private bool readyForGame;
	private bool refreshBool;

	public PhotonPlayer controllingPlayer;
	public bool ownershipSwitchedToMaster;
	public bool isBouncing;

	//bounds
	private float borderRight; 
	private float borderLeft; 
	private float borderTop; 
	private float borderBottom; 

	public bool grounded;
	public bool onLadder;
	public bool hasFlag;

	private Vector3 screenOrigin;
	private bool slaveGrounded;

	private float networkInputStateHorizontal;
	private float networkInputStateVertical;

	private float cachedGravity;
	/// <summary>
	/// Counts calls to MovePlayer so velocity is applied on every second one; it is reset to 0 on
	/// reaching 2, so the byte cannot wrap.
	/// </summary>
	private byte updateCount;

	private bool movementDisabled;
	private int MaxAngularVelocity = 120;
	private bool isSpeedEnhanced;
	private bool rotate180;
	private bool boostingRight;
	private bool boostingLeft;
	private Coroutine boostStopCoroutine;
	private bool speedPowerup;
	private bool canPickupItems = true;
	private Transform robotBaseDebug;
	private int debugSkipCount;

	private float maxHorizontalSpeed = 1000f;
	private float climbSpeed = 700f;
	private float jumpSpeed = 1500f;

	private float maxVerticalSpeed = 3000f;
	private float disabledDelay = 2f;
	private float maxY = 5000f;
	private Transform playerSpriteImage;

	/// <summary>
	/// Remote smoothing factors: speed below the Low cutoff uses the Low factor, speed above the
	/// High cutoff uses the High factor, and anything between uses Med; each axis is chosen
	/// separately.
	/// </summary>
	public float lerpFactorLowX = 1f;
	public float lerpFactorLowY = 4f;
	public float lerpFactorMedX = 1f;
	public float lerpFactorMedY = 2f;
	public float lerpFactorHighX = 1f;
	public float lerpFactorHighY = 1f;

	public float lerpXCutoffHigh = 1800f;
	public float lerpXCutoffLow = 500f;
	public float lerpYCutoffHigh = 2500f;
	public float lerpYCutoffLow = 500f;

	public float speedOffsetXFactor = 0.1f;
	public float speedOffsetYFactor = 0.1f;
	public bool killInAir = true;

	/// <summary>
	/// Finds children by name ("RobotPlayer", "JumpSystem", "SpeedPowerupSystem", "PlayerIDLabel");
	/// if one is absent, Find returns null and the chained call throws before readyForGame is set.
	/// </summary>
	public void SetControllingPlayer(PhotonPlayer player) {

		photonView = GetComponent<PhotonView>();
		powerupManager = GetComponent<CaptureTheFlagPowerupManager>();

		playerSpriteImage = transform.Find("RobotPlayer").transform;
		playerManager = GetComponent<CaptureTheFlagPlayerManager>();
		body2d = GetComponent<Rigidbody2D>();
		collider2d = GetComponent<PolygonCollider2D>();
		audioSource = GetComponent<AudioSource>();
		inputStateManager = GetComponent<CaptureTheFlagInputStateManager>();

		jumpSystem = transform.Find("RobotPlayer").Find("JumpSystem").GetComponent<ParticleSystem>();
		speedPowerupSystem = transform.Find("SpeedPowerupSystem").GetComponent<ParticleSystem>();

		audioSource.volume = 0.5f;

		originalPosition.x = transform.position.x;
		originalPosition.y = transform.position.y;
		originalPosition.z = transform.position.z;

		screenOrigin = Camera.main.transform.position;
		playerIDLabel = transform.Find("PlayerIDLabel").GetComponent<TextMeshPro>();

		maxHorizontalSpeed = CaptureTheFlagGlobalVariables.Instance.horizontalSpeed;
        climbSpeed = CaptureTheFlagGlobalVariables.Instance.climbLadderSpeed;
        jumpSpeed = CaptureTheFlagGlobalVariables.Instance.jumpSpeed;
        maxVerticalSpeed = CaptureTheFlagGlobalVariables.Instance.maxVerticalSpeed;
        disabledDelay = CaptureTheFlagGlobalVariables.Instance.disabledDelay;
        maxY = CaptureTheFlagGlobalVariables.Instance.maxY;

		// Only the locally owned view computes bounds here; the master recomputes them every fixed
		// step anyway.
		if (photonView.isLocal) {
			UpdateBounds();
		}

		controllingPlayer = player;
		ownershipSwitchedToMaster = true;
		rotate180 = CTFMultiplayerData.Instance.GetTeam(player) == "A" ? true : false;
		// Team "A" starts with an x scale of -40, which mirrors the sprite; the other teams keep
		// 40.
		playerSpriteImage.localScale = new Vector3(rotate180 ? -40 : 40, 40, 0);
		readyForGame = true;
	}

	// Updates player state and physics info, replicates to clients if not local player.
	void FixedUpdate() {

		if(!readyForGame) {
			return;
		}

		if(!PhotonNetwork.connected || !ownershipSwitchedToMaster) {
			return;
		}

		if(PhotonNetwork.isMasterClient) {
			// Flips every fixed step while the input state manager is disabled, and the new value
			// goes out in the next stream write.
			if(!inputStateManager.isEnabled) {
				refreshBool = !refreshBool;
			}
			MovePlayer();
			UpdateBounds();
			RotatePlayer();
		} else {
			LerpParameters();
		}
	}

	// Updates coordinate values of bounds
	void UpdateBounds() {

		// Viewport corners (0,0) and (1,1) map to the bottom-left and top-right of what the main
		// camera shows, giving the four world-space borders.
		Vector3 min = Camera.main.ViewportToWorldPoint(Vector3.zero);
		Vector3 max = Camera.main.ViewportToWorldPoint(new Vector3(1f, 1f, 0));
		
		borderRight = max.x;
		borderLeft = min.x;
		borderTop = max.y;
		borderBottom = min.y;
	}

	// Rotates player based on current direction they are facing
	void RotatePlayer() {

		// A disabled avatar that is locally owned keeps its current facing.
		if(movementDisabled && playerManager.isMine) {
			return;
		}

		float lerpSpeed = CaptureTheFlagGlobalVariables.Instance.avatarRotationSpeed;
		// Positive input sets rotate180, which gives scale -40, and negative input clears it; zero
		// input leaves the last facing in place.
		if(networkInputStateHorizontal > 0) {
			rotate180 = true;
		} else if(networkInputStateHorizontal < 0) {
			rotate180 = false;
		}

		playerSpriteImage.localScale = new Vector3(rotate180 ? -40 : 40, 40, 0);
	}

	// Handles movement locally on master client, updates other clients with correctional values on public properties
	void MovePlayer() {

		// Physics input is applied on every second fixed step, so the acceleration and friction
		// amounts below are per two steps.
		++updateCount;

		if(updateCount >= 2) {

			updateCount = 0;

			float newVelY = body2d.velocity.y;
			float newVelX = body2d.velocity.x;
			float inputVertical = 0;
			float inputHorizontal = 0;

			if(!movementDisabled) {
				inputVertical = networkInputStateVertical;
				inputHorizontal = networkInputStateHorizontal;
			}

			// Probe box spans 100 units either side and 260 units down from the pivot; the ladder
			// box reaches 350 down. A non-null overlap converts to true.
			Vector3 startPos = new Vector3(transform.position.x - 100f, transform.position.y, transform.position.z);
			Vector3 endPos = new Vector3(transform.position.x + 100f, transform.position.y - 260f, transform.position.z);
			grounded = Physics2D.OverlapArea(startPos, endPos, 1 << LayerMask.NameToLayer("Ground"));

			Vector3 ladderEndPos = new Vector3(transform.position.x + 100f, transform.position.y - 350f, transform.position.z);
			// Same box and layer as grounded, kept as a collider so the jump test does not depend
			// on grounded, which is changed further down.
			Collider2D groundInBackground = Physics2D.OverlapArea(startPos, endPos, 1 << LayerMask.NameToLayer("Ground"));
			onLadder = Physics2D.OverlapArea(startPos, ladderEndPos, 1 << LayerMask.NameToLayer("Ladder"));

			//Boost Detection: RESULTS EFFECTED HERE
			if(!boostingLeft && !boostingRight) {
				boostingRight = Physics2D.OverlapArea(startPos, endPos, 1 << LayerMask.NameToLayer("BoostRight"));
				boostingLeft = Physics2D.OverlapArea(startPos, endPos, 1 << LayerMask.NameToLayer("BoostLeft"));
			}

			// Priority order is ladder, then right boost, then left boost, then normal movement.
			// On a ladder, velocity is set directly; for example, climbSpeed 700 with the powerup
			// and full up input gives 910. Gravity is zeroed.
			if(onLadder) {

				float climbSpeed = speedPowerup ? this.climbSpeed * 1.3f : this.climbSpeed;
				newVelX = inputHorizontal * climbSpeed;
				newVelY = inputVertical * climbSpeed;

				body2d.gravityScale = 0f;

			} else if(boostingRight) {

				newVelY = 1700f;
				newVelX = 3000f;

				// A non-null boostStopCoroutine means this boost's sound and timer have already
				// started; StartCoroutine needs an active object.
				if(boostStopCoroutine == null) {
					audioSource.PlayOneShot(boostClip);
					if(gameObject.activeInHierarchy) {
						boostStopCoroutine = StartCoroutine(StopBoost());
					}
				}
				// Restores the gravity that a ladder set to exactly 0.
				if(body2d.gravityScale.Equals(0)) {
					body2d.gravityScale = 350f;
				}

			} else if (boostingLeft) {

				newVelY = 1700f;
				newVelX = -3000f;

				if(boostStopCoroutine == null) {
					audioSource.PlayOneShot(boostClip);
					if(gameObject.activeInHierarchy) {
						boostStopCoroutine = StartCoroutine(StopBoost());
					}
				}
				if(body2d.gravityScale.Equals(0)) {
					body2d.gravityScale = 350f;
				}

			} else {

				if(body2d.gravityScale.Equals(0)) {
					body2d.gravityScale = 350f;
				}

				// A jump adds jumpSpeed to the current vertical velocity. Down input while in the
				// air adds the landing speed scaled by that negative input.
				if(inputVertical > 0 && groundInBackground) {
					newVelY += jumpSpeed;
					grounded = false;
					audioSource.PlayOneShot(jumpClips[Random.Range(0, jumpClips.Length)]);
					jumpSystem.Play();
				} else if(inputVertical < 0 && !groundInBackground) {
					newVelY += CaptureTheFlagGlobalVariables.Instance.playerLandingSpeed * inputVertical;
				}

				// Adds 50 to the vertical velocity on every applied step while the ground box
				// overlaps.
				if(grounded) {
					newVelY += 50;
				}

				// With 1000 base speed, the powerup gives 1300 and carrying the flag cuts that to
				// 1170. Each step adds 200 while below the cap, and the second branch sets the cap
				// exactly only when velocity lies within 10 above it.
				float movementSpeed = speedPowerup ? maxHorizontalSpeed * 1.3f : maxHorizontalSpeed;
				movementSpeed = hasFlag ? movementSpeed * 0.9f : movementSpeed;
				if(inputHorizontal > 0 && newVelX < movementSpeed) {
					newVelX += 200;
				} else if(inputHorizontal > 0 && newVelX < movementSpeed + 10) {
					newVelX = movementSpeed;
				} else if(inputHorizontal < 0 && newVelX > -movementSpeed) {
					newVelX -= 200;
				} else if(inputHorizontal < 0 && newVelX > -movementSpeed - 10) {
					newVelX = -movementSpeed;
				} else if(inputHorizontal.Equals(0) && grounded) {
					if(Mathf.Abs(newVelX) > 199) {
						newVelX = newVelX < 0 ? newVelX + 30 : newVelX - 30;
					} else if(Mathf.Abs(newVelX) < 31) {
						newVelX = 0f;
					} else {
						newVelX = newVelX < 0 ? newVelX + 30 : newVelX - 30;
					}
				}

				// A one-shot flag set from outside and consumed here for 1.5 times the jump speed;
				// it is read only in the normal branch, so it waits out ladder and boost steps.
				if(isBouncing) {
					isBouncing = false;
					newVelY += jumpSpeed * 1.5f;
					grounded = false;
				}
			}

			body2d.velocity = new Vector2(newVelX, newVelY);
		}
	}

	// Stops a robot from boosting and resets boost bool on timer
	private IEnumerator StopBoost() {
		// Runs one second after the boost began and frees the slot so a pad can trigger a new
		// boost.
		yield return new WaitForSeconds(1f);
		boostingLeft = false;
		boostingRight = false;
		boostStopCoroutine = null;
	}

	// Determines lerp effect based on previous velocity and position information 
	// (if in air do not lerp as much as if on ground);
	void LerpParameters() {

		// Takes the master's velocity so local physics keeps moving between updates, then pulls
		// position toward the received one. For example, with deltaTime 0.02 and factor 4, each
		// step closes 8% of the gap.
		body2d.velocity = slaveVelocity;

		float lerpFactorX = lerpFactorMedX;
		float lerpFactorY = lerpFactorMedY;

		Vector3 targetPos = slavePosition;

		if(Mathf.Abs(body2d.velocity.x) > lerpXCutoffHigh) {
			lerpFactorX = lerpFactorHighX;
		} else if(Mathf.Abs(body2d.velocity.x) < lerpXCutoffLow) {
			lerpFactorX = lerpFactorLowX;
		}

		if(Mathf.Abs(body2d.velocity.y) > lerpYCutoffHigh) {
			lerpFactorY = lerpFactorHighY;
		} else if(Mathf.Abs(body2d.velocity.y) < lerpYCutoffLow) {
			lerpFactorY = lerpFactorLowY;
		}

		// A grounded robot converges twice as fast vertically.
		if(slaveGrounded) {
			lerpFactorY *= 2;
		}

		// Beyond 3000 units both axes jump straight to the target instead of easing.
		float xLerpFactor = Vector3.Distance(transform.position, slavePosition) > 3000f ? targetPos.x : Mathf.Lerp(transform.position.x, targetPos.x, Time.deltaTime * lerpFactorX);
		float yLerpFactor = Vector3.Distance(transform.position, slavePosition) > 3000f ? targetPos.y :  Mathf.Lerp(transform.position.y, targetPos.y, Time.deltaTime * lerpFactorY);
		transform.position = new Vector3(xLerpFactor, yLerpFactor, transform.position.z);
	}

	/// <summary>
	/// Reads must take the six values in the same order and types as the writes.
	/// </summary>
	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		
		if(!readyForGame) {
			return;
		}

		if(stream.isWriting) {
			stream.SendNext(transform.position);
			stream.SendNext(playerSpriteImage.localScale);
			stream.SendNext(body2d.velocity);
			stream.SendNext(grounded);
			stream.SendNext(body2d.gravityScale);
			stream.SendNext(refreshBool);

		} else {

			slavePosition = (Vector3) stream.ReceiveNext();
			playerSpriteImage.localScale = (Vector3) stream.ReceiveNext();
			slaveVelocity = (Vector2) stream.ReceiveNext();
			slaveGrounded = (bool) stream.ReceiveNext();
			float gravity = (float) stream.ReceiveNext();
			bool refresh = (bool) stream.ReceiveNext();

			// Gravity scale is assigned only when it differs from the received value.
			if(!body2d.gravityScale.Equals(gravity)) {
				body2d.gravityScale = gravity;
			}
		}
	}

	public bool IsDisabled() {
		return movementDisabled;
	}

	// Whether this player can pickup items
	public bool CanPickupItems() {
		return canPickupItems;
	}

	// Set this player's ability to pickup items globally (on all clients) and locally (on server)
	public void SetCanPickupItems(bool canPickup) {
		
		if(!readyForGame) {
			return;
		}

		canPickupItems = canPickup;
		// Targets all clients including this one, so the RPC repeats the local assignment here.
		photonView.RPC("SetCanPickupItemsRPC", PhotonTargets.All, canPickup);
	}	

	[PunRPC]
	private void SetCanPickupItemsRPC(bool canPickup) {

		if(!readyForGame) {
			return;
		}

		canPickupItems = canPickup;
	}

	// Stops movement of character when hit
	public void Disable() {
		movementDisabled = true;
	}

	// Allows player to start moving again
	public void Enable() {
		movementDisabled = false;
	}

	// Enable player after set delay (unused)
	IEnumerator EnableRoutine(float time) {
		// The wait uses real time, so time scale has no effect; it then restores pickup and
		// movement.
		yield return new WaitForSecondsRealtime(time);

		canPickupItems = true;
		Enable();
	}

	// Sets whether or not the player has a speed powerup
	public void SetSpeedPowerup(bool speedPowerup) {

		if(!readyForGame) {
			return;
		}

		this.speedPowerup = speedPowerup;

		if(speedPowerup) {
			speedPowerupSystem.Play();
		} else {
			speedPowerupSystem.Stop();
		}
	}

	/// <summary>
	/// Only stored here; the master reads these values in MovePlayer and RotatePlayer.
	/// </summary>
	public void SetNetworkInputStates(float inputHor, float inputVert) {
		networkInputStateHorizontal = inputHor;
		networkInputStateVertical = inputVert;
	}

	public void SetVelocityZero() {
		body2d.velocity = new Vector2(0f, 0f);
	}
}
