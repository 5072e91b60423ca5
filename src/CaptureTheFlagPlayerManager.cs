/*
 * Drives one networked robot in a capture-the-flag match. It binds the robot to a Photon player,
 * shows the flag icon, the animated question ("thinking") tag and the name tag, and runs the
 * explode-and-respawn cycle. SetControllingPlayer passes the player to the robot's sibling
 * components and, for the local player, to the event controller, camera and indicator manager,
 * then sets readyForGame once the name tag exists. Nearly every public method and RPC returns
 * early until readyForGame is true, and coroutines poll that flag before finishing setup or
 * handing over ownership. Local actions apply here first and then go out by RPC so other clients
 * mirror them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ExitGames.Client.Photon;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;

public class CaptureTheFlagPlayerManager : Photon.PunBehaviour, IQualitySubscriber
{
    ParticleSystem Booster;
	public string myTeam;
	public string myTeamName;
	public Color myTeamColor;
	
    GameObject playerVisualObj;
	GameObject flagIcon;
	GameObject questionTag;
	TextMesh questionTagText;
	Coroutine questionTagTextCoroutine;
	PhotonView photonView;
	/// <summary>
	/// Records that the thinking tag should be showing. After a respawn, DestroyProcess reads it to
	/// bring back the question tag instead of the name tag.
	/// </summary>
	public bool isQuestionAppear;

	CaptureTheFlagNetworkManager networkManager;
	
	public ParticleSystem explosion;
	public ParticleSystem lowQualityExplosion;
	public ParticleSystem spawnExplosion;
	public ParticleSystem spawnLowQualityExplosion;
	
	GameObject nameTag;
	SpriteRenderer nameTagSprite;
	SpriteRenderer questionTagSprite1;
	TextMeshPro nameText;
	SpriteRenderer Shadow;
	
	CaptureTheFlagOnScreenIndicatorController onScreenIndicatorController;
	CaptureTheFlagIndicatorManager captureTheFlagIndicatorManager;
	CaptureTheFlagPlayerMovement captureTheFlagPlayerMovement;
	
	Rigidbody2D rigidbody2D;
	/// <summary>
	/// Checked together with readyForGame by the flag and question-tag methods. While false, those
	/// methods do nothing.
	/// </summary>
	public bool active = true;

	
	/// <summary>
	/// Set through QualityChanged. When it is Low and a low-quality effect is assigned, the
	/// explosion and spawn effects use the cheaper variants.
	/// </summary>
	private Quality quality;
	
	/// <summary>
	/// Set to true only when SetControllingPlayer finds that the controlling player is this client.
	/// </summary>
	public bool isMine;
	/// <summary>
	/// Total seconds from explosion to reappearing. DestroyProcess waits 1 s, then waits the rest,
	/// so the default of 2 gives 1 + 1.
	/// </summary>
	public float explodeToDieTime = 2f;
	private bool isVisualObjVisible = true;

	
	public PhotonPlayer controllingPlayer;
	/// <summary>
	/// Gate for almost every method here. SetControllingPlayer sets it once the name tag is found.
	/// </summary>
	public bool readyForGame;
	
	/// <summary>
	/// Caches child objects by their fixed names in the prefab hierarchy. If any of these children
	/// is missing, Find returns null and the chained GetComponent or gameObject call throws.
	/// </summary>
	private void Awake()
	{
		flagIcon = transform.Find("RobotPlayer").transform.Find("FlagIcon").gameObject;
		Booster = transform.Find("RobotPlayer").transform.Find("Booster").GetComponent<ParticleSystem>();
		questionTag = transform.Find("QuestionTag").gameObject;
		questionTagText = transform.Find("QuestionTag").transform.Find("QuestionTagText").gameObject.GetComponent<TextMesh>();
		nameTag = transform.Find("NameTag").gameObject;
		nameTagSprite = nameTag.transform.Find("NameTagSprite").GetComponent<SpriteRenderer>();
		nameText = nameTag.transform.Find("NameText").GetComponent<TextMeshPro>();
		questionTagSprite1 = questionTag.transform.Find("QuestionTagSprite1").GetComponent<SpriteRenderer>();
		Shadow = transform.Find("RobotPlayer").Find("shadow").GetComponent<SpriteRenderer>();
		playerVisualObj = transform.Find("RobotPlayer").gameObject;
		transform.Find("PlayerIDLabel").GetComponent<TextMeshPro>().text = string.Empty;
		
		photonView = GetComponent<PhotonView>();
		networkManager = GameObject.FindGameObjectWithTag("EventController").GetComponent<CaptureTheFlagNetworkManager>();
		captureTheFlagIndicatorManager = GameObject.FindGameObjectWithTag("EventController").GetComponent<CaptureTheFlagIndicatorManager>();
		captureTheFlagPlayerMovement = GetComponent<CaptureTheFlagPlayerMovement>();
		
		onScreenIndicatorController = FindObjectOfType<CaptureTheFlagOnScreenIndicatorController>();
		rigidbody2D = GetComponent<Rigidbody2D>();
		
		// Marks the robot ready only if a controlling player was already assigned before Awake
		// ran.
		if(this.controllingPlayer != null)this.readyForGame = true;
	}
	
	// Use this for initialization
	void Start ()
    {
		flagIcon.SetActive(false);
		questionTag.SetActive(false);
		this.transform.localScale = new Vector3(CaptureTheFlagGlobalVariables.Instance.playerScale, CaptureTheFlagGlobalVariables.Instance.playerScale, CaptureTheFlagGlobalVariables.Instance.playerScale);

		// Invoke finds DelayedRefreshForFlag by name, so the string must match that method's name.
		// Refresh does nothing visible until the robot is ready.
		this.Invoke("DelayedRefreshForFlag", 3f);
        this.Refresh();
	}

	private void DelayedRefreshForFlag()
    {
		// Runs 3 s after Start and, on the local player's own robot, clears "has_flag". After that, the
		// flag state comes from the player's properties instead of any value left from before.
		if(this.isMine)CTFMultiplayerData.Instance.SetPlayerCustomBool(this.controllingPlayer, "has_flag", false);
    }

	/// <summary>
	/// On the master client a null player destroys the robot; otherwise the player is bound. In
	/// both cases ownership of the view then goes to the master client.
	/// </summary>
	public void SetupControllingPlayer(PhotonPlayer player)
    {
		if (PhotonNetwork.isMasterClient && player == null)
		{
			PhotonNetwork.Destroy(this.gameObject);
		}
		else
		{
			this.SetControllingPlayer(player);
		}
		
		if(this.photonView == null)this.photonView = GetComponent<PhotonView>();
		this.photonView.TransferOwnership(PhotonNetwork.masterClient);
	
    }
	
	/// <summary>
	/// Photon callback. The hand-over waits in a coroutine until the robot is ready, and it is
	/// skipped entirely if the object is inactive.
	/// </summary>
	private void OnMasterClientSwitched(PhotonPlayer newMasterClient)
	{
		if(this.gameObject.activeInHierarchy)this.StartCoroutine(this.WaitForReadyForGameToSwitchMaster(newMasterClient));
	}
	
	private IEnumerator WaitForReadyForGameToSwitchMaster(PhotonPlayer newMasterClient)
	{
		// A zero-second wait defers the check by at least one frame.
		yield return new WaitForSeconds(0f);
		while(!this.readyForGame)
		{
			yield return new WaitForSeconds(0.1f);
		}
		this.photonView.TransferOwnership(newMasterClient);
	}
	
	/// <summary>
	/// Binds the robot only if a player with the same ID is in PhotonNetwork.playerList. Otherwise
	/// it logs the ID, and the master client destroys the robot.
	/// </summary>
	public void SetControllingPlayer(PhotonPlayer player)
	{
		bool isin = false;
		foreach(var playerFromChain in PhotonNetwork.playerList)
		{
			if(playerFromChain.ID == player.ID)
			{
				isin = true;
			}
		}
		if(!isin)
		{
			JavaScriptCommunicator.Instance.CacheStep("player set controlling but not connected: " + player.ID);
			if(PhotonNetwork.isMasterClient)PhotonNetwork.Destroy(this.gameObject);
			return;
		}
		this.controllingPlayer = player;
		GetComponent<CaptureTheFlagPlayerMovement>().SetControllingPlayer(this.controllingPlayer);
		GetComponent<CaptureTheFlagRobotVisualManager>().SetControllingPlayer(this.controllingPlayer);
		GetComponent<CaptureTheFlagPlayerCollisionManager>().SetControllingPlayer(this.controllingPlayer);
		GetComponent<CaptureTheFlagInputStateManager>().SetControllingPlayer(this.controllingPlayer);
		transform.Find("Foot").GetComponent<CaptureTheFlagFootColliderDetector>().SetControllingPlayer(this.controllingPlayer);
		
		this.myTeam = CTFMultiplayerData.Instance.GetTeam(this.controllingPlayer);
		this.myTeamName = CTFMultiplayerData.Instance.GetMyTeamName(this.controllingPlayer);
		this.myTeamColor = CTFMultiplayerData.Instance.GetMyTeamColor(this.controllingPlayer);
		
		// Only the local player's own robot is hooked into the question button, event controller,
		// camera and indicator manager.
		if(this.controllingPlayer.ID == PhotonNetwork.player.ID)
		{
			FindObjectOfType<CaptureTheFlagQuestionButtonController>().SetPlayerManager(this);
			
			CaptureTheFlagEventController eventController = GameObject.FindGameObjectWithTag("EventController").GetComponent<CaptureTheFlagEventController>();
			eventController.SetControllingPlayer(this.gameObject);
			FindObjectOfType<CaptureTheFlagCameraController>().SetPlayer(this.gameObject.transform);
			this.isMine = true;
			eventController.controllingPlayerPowerups = GetComponent<CaptureTheFlagPowerupManager>();
			eventController.controllingPlayerMovement = GetComponent<CaptureTheFlagPlayerMovement>();
			eventController.controllingPlayerManager = this;
			
			this.captureTheFlagIndicatorManager.Initialize(this.myTeam, this.controllingPlayer.ID, this.gameObject);
		}
		
		
		// Subscription is skipped when no low-quality explosion is assigned, so quality keeps its
		// default value.
		if(this.lowQualityExplosion != null)
		{
			this.QualityChanged(QualityController.Instance.Subscribe(this, this.gameObject));
		}
		
		Color playerColor = CTFMultiplayerData.Instance.GetMyTeamColor(controllingPlayer);

		ParticleSystem.MainModule mainParticule = Booster.main;
		// The booster starts between the team color tripled per channel and the plain team color.
		// For example, (0.2, 0.1, 0.3) becomes (0.6, 0.3, 0.9); channels above 0.33 end up over 1.
		mainParticule.startColor = new ParticleSystem.MinMaxGradient(new Color(playerColor.r * 3, playerColor.g * 3, playerColor.b * 3), playerColor);
		this.Shadow.color = playerColor;
		
		this.SetPlayerNameAndQuestionTag();
		
		// This runs last, so the guarded methods stay inert while the wiring above is still in
		// progress.
		if(this.nameTag != null)this.readyForGame = true;
	}

	/// <summary>
	/// Photon callback. Element 0 is the player whose properties changed, and only this robot's own
	/// player triggers a refresh.
	/// </summary>
	void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
	{
		if(!this.readyForGame)return;
		
		var player = playerAndUpdatedProps[0] as PhotonPlayer;
		if(this.controllingPlayer != null && player.ID == this.controllingPlayer.ID)
		{
			this.Refresh();
		}
	}
	
	/// <summary>
	/// Shows the flag icon when the player's "has_flag" property is true. In every other case it
	/// takes the dropped path, which itself does nothing before the robot is ready.
	/// </summary>
	public void Refresh()
	{
		if(this.readyForGame && CTFMultiplayerData.Instance.GetPlayerCustomBool(this.controllingPlayer, "has_flag"))
		{
			this.IPickedUpFlag();
		}
		else
		{
			this.IDroppedFlag();
		}
    }

    private void IPickedUpFlag()
    {
		if(this.active && this.readyForGame)
		{
			flagIcon.SetActive(true);
			// The carried flag is tinted with the opponent team's color.
			flagIcon.transform.Find("flag").GetComponent<SpriteRenderer>().color = CTFMultiplayerData.Instance.GetOpponentTeamColor(this.controllingPlayer);
			this.captureTheFlagIndicatorManager.PickedUpFlagIndicator(this.myTeam, this.controllingPlayer.ID);
		}
    }

    public void IDroppedFlag()
    {
		if(this.active && this.readyForGame)
		{
			flagIcon.SetActive(false);
			this.captureTheFlagIndicatorManager.DroppedFlagIndicator(this.myTeam, this.controllingPlayer.ID);
		}
    }

    public void IScored()
    {
		if(this.active && this.readyForGame)
		{
			flagIcon.SetActive(false);
			this.captureTheFlagIndicatorManager.Scored(this.myTeam, this.controllingPlayer.ID);
		}
    }

    /// <summary>
    /// Reports an error and returns false if the icon is missing after setup. Otherwise the icon's
    /// active state stands for "carrying a flag".
    /// </summary>
    public bool IsFlagActive()
    {
		if(flagIcon == null && this.readyForGame)
		{
			JavaScriptCommunicator.Instance.ReportError("ERROR SAVED: CaptureTheFlagPowerupManager.FlagIsActive() flag == null");
			return false;
		}
        return this.flagIcon.activeInHierarchy;
    }
	
	/// <summary>
	/// Shows the tag locally, then sends the RPC to All, including this client, which also hides
	/// the name tag.
	/// </summary>
	public void ShowQuestionIcon()
    {
		if(this.active && this.readyForGame)
		{
			// The tag stays hidden while the robot is exploded. isQuestionAppear is still set, so
			// the respawn brings the tag back.
			if(this.isVisualObjVisible)questionTag.SetActive(true);
			
			if(this.gameObject.activeInHierarchy)this.questionTagTextCoroutine = this.StartCoroutine(this.AnimateQuestionIconText());
			this.isQuestionAppear = true;
			
			this.photonView.RPC("ShowPlayerThinkingRPC", PhotonTargets.All);
		}
    }
	
	[PunRPC]
	public void ShowPlayerThinkingRPC()
    {
		if(this.active && this.readyForGame)
		{

			if(this.isVisualObjVisible)questionTag.SetActive(true);
			nameTag.SetActive(false);
			if(this.gameObject.activeInHierarchy)this.questionTagTextCoroutine = this.StartCoroutine(this.AnimateQuestionIconText());
			this.isQuestionAppear = true;
		}
    }

    /// <summary>
    /// Hides the tag here first, then tells every client to do the same.
    /// </summary>
    public void HidePlayerThinkingIcon()
    {
		if(!this.readyForGame)return;
		
		if(questionTag != null)
		{
			questionTag.SetActive(false);
			nameTag.SetActive(true);
			// StopCoroutine is only called with a stored handle and while the object is active.
			if(this.gameObject.activeInHierarchy && this.questionTagTextCoroutine != null)this.StopCoroutine(this.questionTagTextCoroutine);
			this.isQuestionAppear = false;
		}
			
		this.photonView.RPC("HidePlayerThinkingIconRPC", PhotonTargets.All);
    }
	
	[PunRPC]
	public void HidePlayerThinkingIconRPC()
    {
		if(!this.readyForGame)return;
		
		if(this.active)
		{
			questionTag.SetActive(false);
			nameTag.SetActive(true);
			if(this.gameObject.activeInHierarchy && this.questionTagTextCoroutine != null)this.StopCoroutine(this.questionTagTextCoroutine);
			this.isQuestionAppear = false;
		}
    }

    /// <summary>
    /// Every 0.5–1.5 s, swaps in a random symbol. The loop never ends by itself; only StopCoroutine
    /// or deactivating the object stops it.
    /// </summary>
    private IEnumerator AnimateQuestionIconText()
    {
        string [] questionTags = new[]{"+","-","=","?","1","5","10","3","7","×","÷"};
        while (true)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 1.5f));
            // The integer Random.Range excludes its maximum, so indices 0 to 10 cover all 11
            // symbols.
            questionTagText.text = questionTags[UnityEngine.Random.Range(0, questionTags.Length)];
        }
    }

    public bool IsQuestionIconActive()
    {
		if(!this.readyForGame)return false;
		
		if(questionTag == null)
		{
			JavaScriptCommunicator.Instance.ReportError("ERROR SAVED: CaptureTheFlagPowerupManager.FlagIsActive() flag == null");
			return false;
		}
		
        return this.questionTag.activeInHierarchy;
    }

    /// <summary>
    /// Applies here, then sends to Others so remote copies of the robot stop as well. The RPC
    /// string must match the method name exactly, as with EnableMovementtRPC below.
    /// </summary>
    public void DisableMovement()
    {
		if(!this.readyForGame)return;
		
        this.captureTheFlagPlayerMovement.Disable();
		
		this.photonView.RPC("DisableMovementRPC", PhotonTargets.Others);
    }
	
	[PunRPC]
    public void DisableMovementRPC()
    {
		if(!this.readyForGame)return;
		
        this.captureTheFlagPlayerMovement.Disable();
    }

    public void EnableMovement()
    {
		if(!this.readyForGame)return;
		
        this.captureTheFlagPlayerMovement.Enable();
		
		this.photonView.RPC("EnableMovementtRPC", PhotonTargets.Others);
    }
	
	[PunRPC]
    public void EnableMovementtRPC()
    {
		if(!this.readyForGame)return;
		
        this.captureTheFlagPlayerMovement.Enable();
    }
	
	/// <summary>
	/// Sent to All, so the sender also runs the explosion and respawn through the RPC.
	/// </summary>
	public void DestroyAndRespawn()
	{
		if(!this.readyForGame)return;
		
		this.photonView.RPC("DestroyAndRespawnRPC", PhotonTargets.All);
	}
	
	[PunRPC]
    public void DestroyAndRespawnRPC()
    {
		if(!this.readyForGame)return;
		
		if(this.gameObject.activeInHierarchy)this.StartCoroutine(this.DestroyProcess());
    }

    /// <summary>
    /// Timeline: zero the velocity, explode, hide the robot and disable its colliders and movement,
    /// wait 1 s, move to a spawn point, wait the remaining time, then restore everything and play
    /// the spawn effect.
    /// </summary>
    private IEnumerator DestroyProcess()
    {
		this.captureTheFlagPlayerMovement.SetVelocityZero();
		
		if (lowQualityExplosion != null & quality == Quality.Low)
		{
			lowQualityExplosion.Stop();
			lowQualityExplosion.time = 0f;
			lowQualityExplosion.Play();
		}
		else if (explosion != null)
		{
			explosion.Stop();
			explosion.time = 0f;
			explosion.Play();
		}
	
		this.SetColliders(false);
		this.playerVisualObj.SetActive(false);
		isVisualObjVisible = false;
		this.questionTag.SetActive(false);
		this.nameTag.SetActive(false);
		
		// Each client running this also sends the disable RPC to the others.
		this.DisableMovement();
		
		// While kinematic, the hidden robot is not moved by physics.
		this.rigidbody2D.isKinematic = true;
		
        yield return new WaitForSeconds(1);
        // Only the client whose view reports isLocal picks the spawn position.
        if (photonView.isLocal) {
            transform.position = networkManager.GetSpawnPosition(this.controllingPlayer);
        }
		
		yield return new WaitForSeconds(explodeToDieTime - 1);
		
			this.SetColliders(true);
			this.playerVisualObj.SetActive(true);
			isVisualObjVisible = true;
			this.EnableMovement();
			
			this.rigidbody2D.isKinematic = false;
			
			// Re-reads "has_flag" so the flag icon matches the current property after the respawn.
			this.Refresh();
			
			
			// A question tag that was showing before the explosion comes back; otherwise the name
			// tag is re-applied, which also fades it again after 5 s.
			if(this.isQuestionAppear)
			{
				nameTag.SetActive(false);
				questionTag.SetActive(true);
			}
			else
			{
				this.SetPlayerNameAndQuestionTag();
			}
			
			this.captureTheFlagPlayerMovement.SetCanPickupItems(true);
			
			this.SpawnProcess();
    }
	
	/// <summary>
	/// Root colliders are toggled only if present, but the Head and Foot children must each have a
	/// CapsuleCollider2D, or this throws.
	/// </summary>
	private void SetColliders(bool isOn)
	{
		if(this.GetComponent<PolygonCollider2D>() != null) this.GetComponent<PolygonCollider2D>().enabled = isOn;
		if(this.GetComponent<CircleCollider2D>() != null)  this.GetComponent<CircleCollider2D>().enabled = isOn;
		if(this.GetComponent<BoxCollider2D>() != null)     this.GetComponent<BoxCollider2D>().enabled = isOn;
		if(this.GetComponent<CapsuleCollider2D>() != null)      this.GetComponent<CapsuleCollider2D>().enabled = isOn;
		this.transform.Find("Head").GetComponent<CapsuleCollider2D>().enabled = isOn;
		this.transform.Find("Foot").GetComponent<CapsuleCollider2D>().enabled = isOn;
	}

    private void SpawnProcess()
    {
		if(!this.readyForGame)return;
		
        if (lowQualityExplosion != null & quality == Quality.Low)
        {
            spawnLowQualityExplosion.Stop();
            spawnLowQualityExplosion.time = 0f;
            spawnLowQualityExplosion.Play();
        }
        else if (explosion != null)
        {
            spawnExplosion.Stop();
            spawnExplosion.time = 0f;
            spawnExplosion.Play();
        }
    }

    /// <summary>
    /// Defers coloring and naming until readyForGame, polling every 0.1 s.
    /// </summary>
    private void SetPlayerNameAndQuestionTag()
    {
		if(this.gameObject.activeInHierarchy)this.StartCoroutine(this.WaitForReadyForGame());
    }
	
	private IEnumerator WaitForReadyForGame()
    {
		while(!this.readyForGame)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		nameTagSprite.color = CTFMultiplayerData.Instance.GetMyTeamColor(this.controllingPlayer);
		questionTagSprite1.color = CTFMultiplayerData.Instance.GetMyTeamColor(this.controllingPlayer);
		
		nameText.color = Color.white;
		
		// Shows only the text before the first space of the "name" property; for example, "Red
		// Fox" becomes "Red".
		nameText.text = CTFMultiplayerData.Instance.GetPlayerCustomString(this.controllingPlayer, "name").Split(new char[]{' '})[0];
		if(this.gameObject.activeInHierarchy)this.StartCoroutine(this.DisableNameTag());
    }
	
	/// <summary>
	/// After 5 s, fades the name tag sprite to alpha 0.3 and the text to white at alpha 0.7.
	/// </summary>
	private IEnumerator DisableNameTag()
    {
		if(this.readyForGame)
		{
			yield return new WaitForSeconds(5f);
			
			nameTagSprite.color = new Color(nameTagSprite.color.r, nameTagSprite.color.g, nameTagSprite.color.b, 0.3f);
			nameText.color = new Color(1f, 1f, 1f, 0.7f);
		}
	}
	
	/// <summary>
	/// A repeated value is ignored.
	/// </summary>
	public void QualityChanged(Quality quality)
	{
		if(this.quality == quality)return;
		this.quality = quality;
	}
}
