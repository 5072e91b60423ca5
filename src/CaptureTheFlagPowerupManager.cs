/*
 * Runs a networked player's shield bubble and speed boost in capture the flag over Photon. Awake
 * caches child objects and components, subscribes to quality changes and then sets readyForGame.
 * Every show, hide and speed method and RPC returns early until that flag is set or while
 * disconnected. The show and hide methods switch the bubble locally and broadcast an RPC, which
 * other clients apply only when active is true. The speed pickup is broadcast, and each receiving
 * client restarts a three-second coroutine that ends the boost.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CaptureTheFlagPowerupManager : MonoBehaviour, IQualitySubscriber
{
    public bool active = true;

    GameObject bubble;
    Rigidbody2D body;
    PhotonView photonView;
    CaptureTheFlagEventController eventController;
    ParticleSystem explosion;
    ParticleSystem lowQualityExplosion;
    ParticleSystem[] jetSystems;
    bool isPlayingJets = false;
    AudioSource source;

    public AudioClip[] explosionClips;
    public AudioClip jetClip;


    Quality quality;

    byte skipUpdate = 0;

    bool readyForGame = false;

    private AgentStoreUnlockables agentStoreUnlockables;

	CaptureTheFlagPlayerMovement controllingPlayerMovement;

	private Coroutine cancelSpeedPowerupCoroutine;

    void Awake()
    {
        eventController = GameObject.FindGameObjectWithTag("EventController").GetComponent<CaptureTheFlagEventController>();
        photonView = GetComponent<PhotonView>();
        body = GetComponent<Rigidbody2D>();
        bubble = transform.Find("Bubble").gameObject;
        explosion = transform.Find("Explosion").gameObject.GetComponent<ParticleSystem>();
        lowQualityExplosion = transform.Find("LowQualityExplosion").gameObject.GetComponent<ParticleSystem>();
        jetSystems = new ParticleSystem[2] {transform.Find("JetSystem").GetComponent<ParticleSystem>(),
                                            transform.Find("SmokeSystem").GetComponent<ParticleSystem>()};

        agentStoreUnlockables = Resources.Load<AgentStoreUnlockables>("ScriptableObjects/AgentStoreUnlockables");

		controllingPlayerMovement = this.GetComponent<CaptureTheFlagPlayerMovement>();

        source = GetComponent<AudioSource>();
        // Subscribe returns the current quality, so passing it through QualityChanged sets the
        // field before any change notification arrives.
        QualityChanged(QualityController.Instance.Subscribe(this, gameObject));

        // Set only after every lookup above, so the guarded methods never reach fields that are
        // still unassigned.
        readyForGame = true;
    }

    void Start()
    {
        bubble.SetActive(false);

        var jetMain = jetSystems[0].main;

        // Reads the owner's PrimaryColorId custom property to find the unlockable whose hex color
        // tints the jet.
        Unlockable unlockable = agentStoreUnlockables.GetUnlockableById((string)photonView.owner.CustomProperties["PrimaryColorId"]);

        Color primaryColor;
        // The stored hex has no leading '#', which the HTML parser needs.
        ColorUtility.TryParseHtmlString("#" + unlockable.hex_color, out primaryColor);

        // Two colors make each particle start at a random color between the player's color and
        // white.
        jetMain.startColor = new ParticleSystem.MinMaxGradient(primaryColor, Color.white);

        // Both systems stay stopped until something plays them.
        foreach(ParticleSystem ps in jetSystems)
        {
            ps.Stop();
        }
	}

    public void ShowBubble()
    {
        if (!readyForGame || !PhotonNetwork.connected)
            return;

        // Shown at once here because the RPC to All also reaches this client, where active may
        // block it.
        bubble.SetActive(true);
        photonView.RPC("ShowBubbleRPC", PhotonTargets.All);
    }

    [PunRPC]
    public void ShowBubbleRPC()
    {
        if (!readyForGame || !PhotonNetwork.connected)
            return;

        if (active)
            bubble.SetActive(true);
    }

    public void HideBubble()
    {
        if (!readyForGame || !PhotonNetwork.connected)
            return;

        bubble.SetActive(false);
        photonView.RPC("HideBubbleRPC", PhotonTargets.All);
    }

    [PunRPC]
    public void HideBubbleRPC()
    {
        if (!readyForGame || !PhotonNetwork.connected)
            return;

        if (active)
            bubble.SetActive(false);
    }

    public bool BubbleIsActive()
    {
        // A missing bubble is reported and treated as hidden rather than throwing.
        if(bubble == null)
        {
            JavaScriptCommunicator.Instance.ReportError("ERROR SAVED: CaptureTheFlagPowerupManager.BubbleIsActive() bubble == null");
            return false;
        }

        return bubble.activeInHierarchy;
    }

    public void GetSpeedPowerup()
    {
        if (!readyForGame || !PhotonNetwork.connected)
            return;

        photonView.RPC("GetSpeedPowerupRPC", PhotonTargets.All);
	}

	[PunRPC]
	public void GetSpeedPowerupRPC()
	{
        if (!readyForGame || !PhotonNetwork.connected)
            return;

        controllingPlayerMovement.SetSpeedPowerup(true);

        // Restarting the timer extends the boost: pickups at 0 s and 2 s end it at 5 s, not 3 s.
        if(cancelSpeedPowerupCoroutine != null)
        {
            StopCoroutine(cancelSpeedPowerupCoroutine);
        }

        cancelSpeedPowerupCoroutine = StartCoroutine(StopSpeedPowerup());
    }

    IEnumerator StopSpeedPowerup()
    {
        yield return new WaitForSeconds(3);

        // If the connection drops during the wait, the boost is not switched off.
        if (!readyForGame || !PhotonNetwork.connected)
            yield break;

        controllingPlayerMovement.SetSpeedPowerup(false);
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
    }

    public void QualityChanged(Quality quality)
    {
        if(this.quality == quality)
        {
            return;
        }

        this.quality = quality;
    }
}
