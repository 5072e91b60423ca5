/*
 * Drives one player's powerup visuals and sounds over the network: the bubble, explosion, jet
 * exhaust, and timed radiation and magnet effects. Public Play, Stop, Show, Hide and Explode
 * methods run on the calling client and send a matching PunRPC to all clients, and every RPC
 * handler acts only while active is true. Local flags make repeated Play calls send a single RPC
 * until the matching Stop. Radiation and magnet each start a 15-second realtime coroutine that
 * sends the stop RPC. On the master client, FixedUpdate reads the magnet particle state to pull
 * nearby objects toward this player.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class JetpackPartyPowerupManager : MonoBehaviour, IQualitySubscriber {

	private GameObject bubble;
	private Rigidbody2D body;
	private PhotonView photonView;
	private JetpackPartyEventController eventController;
	private ParticleSystem explosion;
	private ParticleSystem lowQualityExplosion;
	private ParticleSystem[] jetSystems;
	private bool isPlayingJets = false;
	private ParticleSystem radiationPowerupSystem;
	private bool isPlayingRadiation = false;
	private Coroutine radiationCoroutine = null;
	private ParticleSystem magnetPowerupSystem;
	private bool isPlayingMagent = false;
	private Coroutine magnetCoroutine = null;
	private AudioSource source;
	public AudioClip[] explosionClips;
	public AudioClip jetClip;

	private Quality quality;
	/// <summary>
	/// Counts fixed steps between magnet pulls; FixedUpdate and PullInDiamondsForMagentPowerup
	/// share it.
	/// </summary>
	private byte skipUpdate = 0;
	private AgentStoreUnlockables agentStoreUnlockables;

	/// <summary>
	/// While false, every received RPC is ignored, though ShowBubble and HideBubble still set the
	/// caller's own bubble directly.
	/// </summary>
	public bool active = true;

	private void Awake() {
		eventController = GameObject.FindGameObjectWithTag("EventController").GetComponent<JetpackPartyEventController>();
		photonView = GetComponent<PhotonView>();
		body = GetComponent<Rigidbody2D>();
		bubble = transform.Find("Bubble").gameObject;
		explosion = transform.Find("Explosion").gameObject.GetComponent<ParticleSystem>();
		lowQualityExplosion = transform.Find("LowQualityExplosion").gameObject.GetComponent<ParticleSystem>();
		jetSystems = new ParticleSystem[] {
			transform.Find("JetSystem").GetComponent<ParticleSystem>(),
			transform.Find("SmokeSystem").GetComponent<ParticleSystem>()
		};
		radiationPowerupSystem = transform.Find("RadiationPowerupSystem").GetComponent<ParticleSystem>();
		magnetPowerupSystem = transform.Find("MagnetPowerupSystem").GetComponent<ParticleSystem>();
		agentStoreUnlockables = Resources.Load<AgentStoreUnlockables>("ScriptableObjects/AgentStoreUnlockables");

		source = GetComponent<AudioSource>();

		// Only the owning client's instance registers itself, so the event controller reaches the
		// local player's powerups, movement and input.
		if (photonView.isLocal) {
			eventController.playerPowerups = this;
			eventController.playerMovement = GetComponent<JetpackPartyPlayerMovement>();
            		eventController.inputState = GetComponent<InputState>();
		}

		// The value Subscribe returns goes straight to QualityChanged, so quality is set before
		// any explosion can play.
		QualityChanged(Singleton<QualityController>.Instance.Subscribe(this, gameObject));
	}

	// Use this for initialization
	private void Start () {
		bubble.SetActive(false);
        ParticleSystem.MainModule jetSystemMain = jetSystems[0].main;
        // The jet colour comes from the owner's PrimaryColorId custom property, looked up as an
        // unlockable whose hex_color is parsed with a '#' prefixed.
        Unlockable unlockable = agentStoreUnlockables.GetUnlockableById((string)photonView.owner.CustomProperties["PrimaryColorId"]);
        Color color;
        ColorUtility.TryParseHtmlString("#" + unlockable.hex_color, out color);
        // Only JetSystem is tinted, with each particle starting between the player colour and
        // white; SmokeSystem keeps its own colour.
        jetSystemMain.startColor = new ParticleSystem.MinMaxGradient(color, Color.white);
		// Exhaust stays off until PlayJetsRPC starts it.
		foreach(ParticleSystem system in jetSystems) {
			system.Stop();
		}
	}

	private void FixedUpdate() {
		// Checks the particle system rather than the flag, so the master pulls for any player
		// whose magnet RPC has arrived.
		if(PhotonNetwork.isMasterClient && magnetPowerupSystem.isPlaying) {
			// Post-increment compares the old value, 0 through 6, so the pull runs on every
			// seventh fixed step before the counter is reset to 0.
			if(skipUpdate++ > 5) {
				PullInDiamondsForMagentPowerup();
			}
		}
	}

	private void PullInDiamondsForMagentPowerup() {
		skipUpdate = 0;
		Vector2 direction;
        {
            Vector3 vector3 = this.transform.position;
            direction = (Vector2)new Vector2(vector3.x, this.transform.position.y);
        }
		// Gathers colliders on physics layer 24 within 400 units of the player's x/y position.
		Collider2D[] diamonds = Physics2D.OverlapCircleAll((Vector2)direction, 400f, 1 << 24);
		
		for(var i = 0; i < diamonds.Length; i ++) {
			Vector3 position = diamonds[i].gameObject.transform.position;
			Vector3 forceDirection = position - transform.position;

			// The impulse points back toward the player and shrinks with distance: a
			// Diamond-tagged object 300 units away gets 90000 / 300 = 300, any other tag 200000 /
			// 300 ≈ 667.
			int forceAmount = diamonds[i].tag == "Diamond" ? 90000 : 200000;
			
			diamonds[i].gameObject.GetComponent<Rigidbody2D>().AddForce((Vector2)forceDirection.normalized * (-forceAmount / Vector2.Distance(position, (Vector2)transform.position)), ForceMode2D.Impulse);
		}

		return;
	}

	/// <summary>
	/// Shows the bubble locally at once, then every client, this one included, shows it again
	/// through the RPC.
	/// </summary>
	public void ShowBubble() {
		this.bubble.SetActive(true);

		photonView.RPC("ShowBubbleRPC", PhotonTargets.All);
	}

	[PunRPC()]
	public void ShowBubbleRPC() {
		if(active) {
			bubble.SetActive(true);
		}
	}

	public void HideBubble() {
		this.bubble.SetActive(false);

		photonView.RPC("HideBubbleRPC", PhotonTargets.All);
	}

	[PunRPC()]
	public void HideBubbleRPC() {
		if(active) {
			bubble.SetActive(false);
		}
	}

	/// <summary>
	/// activeInHierarchy is also false when a parent object is inactive.
	/// </summary>
	public bool BubbleIsActive() {

		if(bubble == null) {
			Singleton<JavaScriptCommunicator>.Instance.ReportError ("ERROR SAVED: JetpackPartyPowerupManager.BubbleIsActive() bubble == null");

			return false;

		}

        return bubble.activeInHierarchy;
	}

	public void ExplodePlayer() {
		photonView.RPC("ExplodePlayerRPC", PhotonTargets.All);
	}

	[PunRPC()]
	public void ExplodePlayerRPC() {
		if(!active) return;

		if(quality == Quality.Low) {
			lowQualityExplosion.Play();
		} else {
			explosion.Play();
		}

		source.loop = false;

		// The owner hears its own explosion louder than remote players hear it.
		if(photonView.isLocal) {
			source.volume = 0.15f;
		} else {
			source.volume = 0.09f;
		}
		
		// The integer Random.Range excludes its upper bound, so any clip index can be picked.
		source.PlayOneShot(explosionClips[Random.Range(0, explosionClips.Length)]);
	}

	public void PlayJets() {
		// The flag is set only on the calling client, so further calls send nothing until StopJets
		// clears it.
		if(this.isPlayingJets) {
			return;
		}

		this.isPlayingJets = true;
		
		photonView.RPC("PlayJetsRPC", PhotonTargets.All);
	}

	[PunRPC()]
	public void PlayJetsRPC() {
		if(!active) return;

		source.loop = true;

		if(photonView.isLocal) {
			source.volume = 0.22f;
		} else {
			source.volume = 0.08f;
		}

		source.clip = jetClip;
		source.Play();

		foreach(ParticleSystem jetSystem in jetSystems) {
            // Rewinding restarts the exhaust from its first frame on every play.
            jetSystem.time = 0;
			jetSystem.Play();
		}
	}

	public void StopJets() {
		if(!this.isPlayingJets) {
			return;
		}

		this.isPlayingJets = false;

		photonView.RPC("StopJetsRPC", PhotonTargets.All);
	}

	[PunRPC()]
	public void StopJetsRPC() {
		if(!active) return;

		// Stops the source only while it holds the jet loop, leaving any other assigned clip
		// alone.
		if(source.clip == jetClip) {
			source.Stop();
		}

		foreach(ParticleSystem jetSystem in jetSystems) {
			if(jetSystem.isPlaying) {
				jetSystem.Stop();
			}
		}
	}

	public void PlayRadiation() {
		if(this.isPlayingRadiation) {
			return;
		}

		this.isPlayingRadiation = true;

		photonView.RPC("PlayRadiationRPC", PhotonTargets.All);

		// Cancels any earlier timer so the 15 seconds count from this call.
		if(radiationCoroutine != null) {
			StopCoroutine(radiationCoroutine);
		}
		
		radiationCoroutine = StartCoroutine(StopRadiation());
	}

	[PunRPC()]
	public void PlayRadiationRPC() {
		if(!active) return;

		this.radiationPowerupSystem.time = 0;
		this.radiationPowerupSystem.Play();
		// Receiving clients set the flag too, so their own PlayRadiation calls send nothing while
		// the effect shows.
		this.isPlayingRadiation = true;
	}

	public IEnumerator StopRadiation() {
		// A realtime wait ignores Time.timeScale.
		yield return new WaitForSecondsRealtime(15f);

		if(this.isPlayingRadiation) {
			this.isPlayingRadiation = false;
			// Sent only if nothing has cleared the flag during the wait.
			photonView.RPC("StopRadiationRPC", PhotonTargets.All);
		}
	}

	[PunRPC()]
	public void StopRadiationRPC() {
		if(!active) return;

		this.radiationPowerupSystem.Stop();
		this.isPlayingRadiation = false;
	}

	public bool RadiationActive() {
		// Reads the particle system, not the local flag, so it reflects the RPC state on every
		// client.
		return this.radiationPowerupSystem.isPlaying;
	}

	public void PlayMagnet() {
		if(this.isPlayingMagent) {
			return;
		}

		this.isPlayingMagent = true;

		photonView.RPC("PlayMagnetRPC", PhotonTargets.All);

		if(magnetCoroutine != null) {
			StopCoroutine(magnetCoroutine);
		}
		
		magnetCoroutine = StartCoroutine(StopMagnet());
	}

	[PunRPC()]
	public void PlayMagnetRPC() {
		if(!active) return;

		this.magnetPowerupSystem.time = 0;
		this.magnetPowerupSystem.Play();
		this.isPlayingMagent = true;
	}

	public IEnumerator StopMagnet() {
		yield return new WaitForSecondsRealtime(15f);

		if(this.isPlayingMagent) {
			this.isPlayingMagent = false;
			photonView.RPC("StopMagnetRPC", PhotonTargets.All);
		}
	}

	[PunRPC()]
	public void StopMagnetRPC() {
		if(!active) return;

		this.magnetPowerupSystem.Stop();
		this.isPlayingMagent = false;
	}

	/// <summary>
	/// Left empty: this component streams no state, and its effects sync through RPCs.
	/// </summary>
	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {

	}

	public void QualityChanged(Quality quality) {
		// Only stores the level; ExplodePlayerRPC reads it to choose the full or low-quality
		// explosion.
		if(this.quality == quality) { return; }
		this.quality = quality;
	}
}
