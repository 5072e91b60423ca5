/*
 * Drives one team's goal base in capture the flag. It labels and colours the base for the local
 * viewer, fades its colour image, plays a goal celebration, and on the master client turns a flag
 * delivery into score updates. Awake caches the score manager, both flag managers, the
 * announcement manager, the event controller and the PhotonView. Start then calls InitializeBase,
 * which picks own-team or opponent styling from the local player's team. Update keeps easing
 * baseColorImage toward baseTagColor, which both InitializeBase and ShowGoalText set. ShowAnimObj
 * swaps the labels to GOAL and plays the particle burst for three seconds, after which HideAnimObj
 * reruns InitializeBase to restore the labels and colour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI.ProceduralImage;

public class CaptureTheFlagGoalManager : MonoBehaviour
{
    PhotonView photonView;

    /// <summary>
    /// Team code of this base. It is compared with the local player's team and with an entering
    /// player's team. A value of "A" selects team A scoring, and any other value is handled as team
    /// B.
    /// </summary>
    public string myTeam;

    CaptureTheFlagScoreManager scoreManager;

    public TextMeshProUGUI baseTagText;
    public TextMeshProUGUI baseFloatingTagText;
    public GameObject baseTagObj;

    public ParticleSystem goalAnimationSystem;

    public float baseTagLifeTime = 10f;

    public bool showFloatingTag = false;

    public ProceduralImage baseColorImage;
    public Material SurfaceBaseMaterial;

    public SpriteRenderer baseLogo;
    public TextMeshPro baseTitle;
    public ParticleSystem[] boosterSystems;
    public ParticleSystem baseSystem;
    public SpriteRenderer baseArrow;
    public UnityEngine.UI.Image teamColorPanel;

    CaptureTheFlagFlagManager flagManagerA;
    CaptureTheFlagFlagManager flagManagerB;

    public Color teamColor;

    /// <summary>
    /// Target colour that Update eases baseColorImage toward. It is copied from teamColor on
    /// initialization and set to the scoring colour while GOAL is shown.
    /// </summary>
    private Color baseTagColor;

    /// <summary>
    /// Rate factor for Update's easing. It is 2.5 while moving to the goal colour and 10 when
    /// returning, so the return settles about four times faster.
    /// </summary>
    private float colorLerpTime = 2.5f;

    //For announcements
    CaptureTheFlagAnnouncementManager announcementManager;
    CaptureTheFlagEventController eventController;


	void Awake()
	{
        scoreManager = ReferenceManager.Instance.Find("CTFScoreManager").GetComponent<CaptureTheFlagScoreManager>();
        if (scoreManager == null)
        {
            Debug.LogError("ScoreManager has not been initiallised properly");
        }

        flagManagerA = ReferenceManager.Instance.Find("CaptureTheFlagFlagA").GetComponent<CaptureTheFlagFlagManager>();
        if (flagManagerA == null)
        {
            Debug.LogError("FlagManagerA has not been initiallised properly");
        }

        flagManagerB = ReferenceManager.Instance.Find("CaptureTheFlagFlagB").GetComponent<CaptureTheFlagFlagManager>();
        if (flagManagerB == null)
        {
            Debug.LogError("FlagManagerB has not been initiallised properly");
        }

        announcementManager = FindObjectOfType<CaptureTheFlagAnnouncementManager>();
        if (announcementManager == null)
        {
            Debug.LogError("AnnouncementManager has not been initiallised properly");
        }

        this.photonView = GetComponent<PhotonView>();
        if (this.photonView == null)
        {
            Debug.LogError("PhotonVeiw is not present on CapureTheFlagGoalManager");
        }

        eventController = GameObject.FindGameObjectWithTag("EventController").GetComponent<CaptureTheFlagEventController>();
        if (eventController == null)
        {
            Debug.LogError("EventController is not present on CapureTheFlagGoalManager");
        }
    }

	// Use this for initialization
	void Start ()
	{
        InitializeBase();
	}

	// Update is called once per frame
	void Update ()
	{
        // Each frame closes a fraction deltaTime × colorLerpTime of the remaining gap: at 60 fps
        // that is about 4% with rate 2.5 and about 17% with rate 10. Color.Lerp clamps t to 1, so
        // a very long frame snaps straight to the target.
        baseColorImage.color = Color.Lerp(baseColorImage.color, baseTagColor, Time.deltaTime * colorLerpTime);
	}

	void InitializeBase()
	{
        // The local player's team decides the branch. A match gets the "YourBase" labels with the
        // own team's colour and name, and any other team gets "OpponentBase" with the opponent's
        // colour and name. Both branches style the same objects in the same order.
        if(this.myTeam == CTFMultiplayerData.Instance.GetTeam(PhotonNetwork.player))
        {
            this.baseTagText.text = LocalizationManager.Instance.GetCurrentTranslation("YourBase");
            this.baseFloatingTagText.text = LocalizationManager.Instance.GetCurrentTranslation("YourBase");
            this.teamColor = CTFMultiplayerData.Instance.GetMyTeamColor(PhotonNetwork.player);

            this.baseArrow.color = this.teamColor;
            foreach (ParticleSystem booster in boosterSystems)
            {
                ParticleSystem.MainModule _main = booster.main;
                // Each particle's start colour is picked between the team colour with RGB tripled
                // at full alpha and the team colour itself. For teamColor (0.2, 0.4, 0.1) the
                // bright end is (0.6, 1.2, 0.3, 1), since the Color constructor keeps components
                // above 1.
                _main.startColor = new ParticleSystem.MinMaxGradient(new Color(teamColor.r * 3,teamColor.g * 3, teamColor.b * 3, 1f), teamColor);
            }
            ParticleSystem.MainModule _main2 = baseSystem.main;
            _main2.startColor = new ParticleSystem.MinMaxGradient(new Color(teamColor.r * 3, teamColor.g * 3, teamColor.b * 3, 1f), teamColor);

            // Alpha is forced to 0.4 only after the particle colours are assigned. The logo, title
            // and panel turn translucent, while the particle gradient keeps the original alpha.
            this.teamColor = new Color(teamColor.r, teamColor.g, teamColor.b, .4f);

            this.baseLogo.color = this.teamColor;
            this.baseTitle.color = this.teamColor;
            this.teamColorPanel.color = this.teamColor;

            this.baseTitle.text = CTFMultiplayerData.Instance.GetMyTeamName(PhotonNetwork.player);
            string colorName = CTFMultiplayerData.Instance.GetMyTeamName(PhotonNetwork.player);
            // The hue stays 0 when the team name, compared upper-cased, is none of BLUE, PURPLE or
            // GREEN. The chosen value is written to the material's "_Hue" float.
            int selectedHue = 0;
            if (colorName.ToUpper() == "BLUE")
                selectedHue = 152;
            else if (colorName.ToUpper() == "PURPLE")
                selectedHue = 98;
            else if (colorName.ToUpper() == "GREEN")
                selectedHue = 181;
            SurfaceBaseMaterial.SetFloat("_Hue", selectedHue);
        }
        else
        {
            this.baseTagText.text = LocalizationManager.Instance.GetCurrentTranslation("OpponentBase");
            this.baseFloatingTagText.text = LocalizationManager.Instance.GetCurrentTranslation("OpponentBase");
            this.teamColor = CTFMultiplayerData.Instance.GetOpponentTeamColor(PhotonNetwork.player);

            this.baseArrow.color = this.teamColor;
            foreach (ParticleSystem booster in boosterSystems)
            {
                ParticleSystem.MainModule _main = booster.main;
                _main.startColor = new ParticleSystem.MinMaxGradient(new Color(teamColor.r * 3, teamColor.g * 3, teamColor.b * 3, 1f), teamColor);
            }
            ParticleSystem.MainModule _main2 = baseSystem.main;
            _main2.startColor = new ParticleSystem.MinMaxGradient(new Color(teamColor.r * 3, teamColor.g * 3, teamColor.b * 3, 1f), teamColor);


            this.teamColor = new Color(teamColor.r, teamColor.g, teamColor.b, .4f);

            this.baseLogo.color = this.teamColor;
            this.baseTitle.color = this.teamColor;
            this.teamColorPanel.color = this.teamColor;

            this.baseTitle.text = CTFMultiplayerData.Instance.GetOpponentTeamName(PhotonNetwork.player);
            string colorName = CTFMultiplayerData.Instance.GetOpponentTeamName(PhotonNetwork.player);
            int selectedHue = 0;
            if (colorName.ToUpper() == "BLUE")
                selectedHue = 152;
            else if (colorName.ToUpper() == "PURPLE")
                selectedHue = 58;
            else if (colorName.ToUpper() == "GREEN")
                selectedHue = 181;
            SurfaceBaseMaterial.SetFloat("_Hue", selectedHue);
        }

        // Copied after the alpha change, so the eased base colour also ends at 40% opacity.
        baseTagColor = new Color(this.teamColor.r, this.teamColor.g, this.teamColor.b, this.teamColor.a);
    }

    /// <summary>
    /// The labels get the literal "GOAL" rather than a translation. InitializeBase puts the
    /// localized text back when the animation ends.
    /// </summary>
    void ShowGoalText(Color _color)
    {
        baseTagText.text = "GOAL";
        baseFloatingTagText.text = "GOAL";
        colorLerpTime = 2.5f;
        baseTagColor = _color;
    }

    void HideBaseTag()
    {
        baseTagObj.SetActive(false);
    }

    /// <summary>
    /// Text and target colour change immediately, while the particle animation runs on a coroutine
    /// so the caller is not blocked.
    /// </summary>
    public void ShowAnimObj(Color _color)
    {
        ShowGoalText(_color);
        StartCoroutine(PlayGoalAnimation());
    }

    IEnumerator PlayGoalAnimation()
    {
        goalAnimationSystem.Play();

        yield return new WaitForSeconds(3f);

        HideAnimObj();
    }

    void HideAnimObj()
    {
        goalAnimationSystem.Stop();

        // The return to base styling uses the faster rate 10. InitializeBase also resets
        // baseTagColor and the label texts.
        colorLerpTime = 10f;
        InitializeBase();
    }

    /// <summary>
    /// Only the master client acts on a collision with an object tagged Player. Other clients learn
    /// of the goal through the player and room properties written here.
    /// </summary>
    void OnTriggerEnter2D(Collider2D coll)
    {
		if(coll.gameObject.tag == "Player")
        {
            if ( PhotonNetwork.isMasterClient )
            {
                CaptureTheFlagPlayerManager playerManager = coll.gameObject.GetComponent<CaptureTheFlagPlayerManager>();
                // A player scores only at their own team's base and only while IsFlagActive
                // reports a held flag. Any other entry leaves all state unchanged.
                if(playerManager.myTeam == this.myTeam )
                {
                    if(!playerManager.IsFlagActive())
                    {
                        return;
                    }

                    // After has_flag is cleared, the player's game_points rises by one (2 becomes
                    // 3), and the room-wide game_points total rises the same way.
                    CTFMultiplayerData.Instance.SetPlayerCustomBool(playerManager.controllingPlayer, "has_flag", false);
                    int newPoints = CTFMultiplayerData.Instance.GetPlayerCustomInt(playerManager.controllingPlayer, "game_points") + 1;
                    CTFMultiplayerData.Instance.SetPlayerCustomInt(playerManager.controllingPlayer, "game_points", newPoints);
                    int gamePoints = CTFMultiplayerData.Instance.GetRoomCustomInt("game_points") + 1;
                    CTFMultiplayerData.Instance.SetRoomCustomInt("game_points", gamePoints, 0);
                    playerManager.IScored();
                    // A team A score means B's flag was carried here, so flag B returns to its
                    // base, flag_B_picked_up is cleared and game_points_team_A goes up by one. The
                    // else branch mirrors this for any other team value.
                    if ( this.myTeam == "A" )
                    {
                        flagManagerB.MoveToBase();
                        CTFMultiplayerData.Instance.SetRoomCustomBool("flag_B_picked_up", false, false, false);
                        gamePoints = CTFMultiplayerData.Instance.GetRoomCustomInt("game_points_team_A") + 1;
                        CTFMultiplayerData.Instance.SetRoomCustomInt("game_points_team_A", gamePoints, 0);
                    }
                    else
                    {
                        flagManagerA.MoveToBase();
                        CTFMultiplayerData.Instance.SetRoomCustomBool("flag_A_picked_up", false, false, false);
                        gamePoints = CTFMultiplayerData.Instance.GetRoomCustomInt("game_points_team_B") + 1;
                        CTFMultiplayerData.Instance.SetRoomCustomInt("game_points_team_B", gamePoints, 0);
                    }

                    // The manager is looked up again if the reference from Awake is missing, then
                    // the goal is announced with the scorer's team name key.
                    if (announcementManager == null)
                    {
                        announcementManager = FindObjectOfType<CaptureTheFlagAnnouncementManager>();
                    }

                    announcementManager.DisplayAnnouncementOnAll("NotificationGoalScore", CTFMultiplayerData.Instance.GetMyTeamNameKey(playerManager.controllingPlayer), null);

                    // The scorer is credited a fixed 800 through the scene's network manager, and
                    // then the success sound plays.
                    FindObjectOfType<CaptureTheFlagNetworkManager>().PlayerScoredPoints(playerManager.controllingPlayer, 800);
					AudioManager.Instance.PlaySuccess();
                }
            }
        }
    }
}
