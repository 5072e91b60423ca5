/*
 * Dresses a jetpack player: a gender-specific base sprite, a primary color tint, then visor, icon
 * and pattern textures fetched one after another. The local player's choices come from the store
 * asset and student data, and a remote player's come from the Photon owner's custom properties.
 * The fetches form a chain: each Load method starts DownloadImage, whose setter starts the next
 * Load, so iconUnlockableId and patternUnlockableId must be set before the visor request. Quality
 * picks the URL set and texture filtering, and a quality change cancels pending downloads and
 * rebuilds from the visor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JetpackPartyPlayerVisualController : MonoBehaviour, IQualitySubscriber {
    private PhotonView photonView;
    private AgentStoreUserEquipUnlockables agentStoreUserEquipUnlockables;
    private AgentStoreUnlockables agentStoreUnlockables;
    private SpriteRenderer playerVisorSpriteRenderer;
    private SpriteRenderer playerBaseSpriteRenderer;
    private SpriteRenderer playerIconSpriteRenderer;
    private SpriteRenderer bubble;
    private SpriteRenderer playerPatternSpriteRenderer;
    private Sprite maleBaseSprite;
    private Sprite femaleBaseSprite;
    private ParticleSystem jetParticleSystem;
    private Quality quality;
    private string iconUnlockableId;
    private string patternUnlockableId;
    private bool isGirl;

    /// <summary>
    /// Final scale is default size divided by texture size, times default scale, so any texture
    /// fills the same area; a 204×166 visor gives (0.5, 0.5) × (-2.85, 2.72) = (-1.425, 1.36), and
    /// the negative x mirrors the male visor.
    /// </summary>
    private Vector2 defaultHelmetSize = new Vector2(102f, 83f);
    private Vector2 defaultHelmetScale = new Vector2(-2.85f, 2.72f);
    private Vector2 defaultFemaleHelmetScale = new Vector2(2.055f, 1.95f);

    /// <summary>
    /// A 138×138 icon texture gives 0.5 × 90 = 45 on each axis.
    /// </summary>
    private Vector2 defaultIconSize = new Vector2(69f, 69f);
    private Vector2 defaultIconScale = new Vector2(90f, 90f);
    
    /// <summary>
    /// Pattern size and scale differ by gender; SetPattern picks the pair from isGirl.
    /// </summary>
    private Vector2 defaultPatternSize = new Vector2(149f, 199f);
    private Vector2 defaultPatternScale = new Vector2(3.59f, 3.97f);

    private Vector2 defaultFemalePatternSize = new Vector2(113f, 208f);
    private Vector2 defaultFemalePatternScale = new Vector2(3.59f, 3.9f);
    

    /// <summary>
    /// All child lookups and resource paths must resolve here, because later methods use these
    /// references without checks.
    /// </summary>
    void Awake() {
        photonView = GetComponent<PhotonView>();
        bubble = transform.Find("Bubble").GetComponent<SpriteRenderer>();
        var playerSpriteTransform = transform.Find ("PlayerSprite");
        playerBaseSpriteRenderer = playerSpriteTransform.Find("PlayerBase").GetComponent<SpriteRenderer>();
        playerVisorSpriteRenderer = playerSpriteTransform.Find("PlayerVisor").GetComponent<SpriteRenderer> ();
        playerIconSpriteRenderer = transform.Find ("PlayerIcon").GetComponent<SpriteRenderer> ();
        playerPatternSpriteRenderer = playerSpriteTransform.Find("PlayerPattern").GetComponent<SpriteRenderer>();
        maleBaseSprite = Resources.Load<Sprite>("Images/Template Files/boy-jetpack-right");
        femaleBaseSprite = Resources.Load<Sprite>("Images/Template Files/girl-jetpack-right");
        jetParticleSystem = ReferenceManager.Instance.Find("JetSystem").GetComponent<ParticleSystem>();
        agentStoreUserEquipUnlockables = Resources.Load<AgentStoreUserEquipUnlockables>("ScriptableObjects/AgentStoreUseEquipUnlockables");
        agentStoreUnlockables = Resources.Load<AgentStoreUnlockables>("ScriptableObjects/AgentStoreUnlockables");
        Singleton<QualityController>.Instance.Subscribe(this, gameObject);
		quality = Singleton<QualityController>.Instance.GetQuality();
		iconUnlockableId = string.Empty;
		patternUnlockableId = string.Empty;
    }

    private void Start() {
        // The local user's stored color is applied for every player first; both branches below
        // then apply a color again.
        SetUpPrimaryColor(agentStoreUserEquipUnlockables.GetPrimaryColor());

        bool isLocal = photonView.owner.Equals(PhotonNetwork.player);
        if(isLocal) {
            SetupLocalPlayerVisuals();
        } else {
            SetupRemotePlayerVisual();
        }
    }

    public void SetupLocalPlayerVisuals() {
		// isGirl must be set before the visor request, since URL choice and every scale read it.
		isGirl = Data.Instance.currentStudent.is_girl;
		SetupPlayerBaseSettings(Data.Instance.currentStudent.is_girl);

		// Stored in fields because they are used later in the chain, by SetVisor and SetUpIcon.
		iconUnlockableId = agentStoreUserEquipUnlockables.GetUserEquippedUnlockableUnlockableIdByCategoryUID("ICON");
		patternUnlockableId = agentStoreUserEquipUnlockables.GetUserEquippedUnlockableUnlockableIdByCategoryUID("ASTROPATTERN");
		SetUpPrimaryColor(agentStoreUserEquipUnlockables.GetPrimaryColor());
		LoadVisorTextureFromServer(agentStoreUserEquipUnlockables.GetUserEquippedUnlockableUnlockableIdByCategoryUID("VISOR"));
    }

    /// <summary>
    /// Expects hex without '#', e.g. "FF8800"; the tint goes to icon and pattern, while the bubble
    /// material gets hue and value with saturation and alpha passed as 0.
    /// </summary>
    public void SetUpPrimaryColor(string hexaColor) {
        Color color;
		ColorUtility.TryParseHtmlString("#" + hexaColor, out color);
		playerIconSpriteRenderer.color = color;
		playerPatternSpriteRenderer.color = color;

        float h, s, v;
		Color.RGBToHSV(color, out h, out s, out v);
		bubble.material.SetVector("_HSVAAdjust", new Vector4(h, 0, v, 0));
    }

    public void LoadVisorTextureFromServer(string unlockableId) {
		// The id must resolve to an unlockable, since its fields are read without a check.
		Unlockable unlockable = agentStoreUnlockables.GetUnlockableById(unlockableId);

		string selectedUrl = string.Empty;

		// High and Medium both use the mq URLs; only Low switches to lq.
		switch(quality) {
			case Quality.High:
				selectedUrl = isGirl ? unlockable.avatar_female_mq_url : unlockable.avatar_mq_url;
				break;
			case Quality.Medium:
				selectedUrl = isGirl ? unlockable.avatar_female_mq_url : unlockable.avatar_mq_url;
				break;
			case Quality.Low:
				selectedUrl = isGirl ? unlockable.avatar_female_lq_url : unlockable.avatar_lq_url;
				break;
		}

		StartCoroutine(DownloadImage(selectedUrl, "Visor"));
	}

    public void SetVisor(Texture2D texture2d) {
        Sprite sprite = Sprite.Create(texture2d, new Rect(0, 0, texture2d.width, texture2d.height), new Vector2(.5f, .5f));
        playerVisorSpriteRenderer.sprite = sprite;

        // Overwrites the visor scale set in SetupPlayerBaseSettings; the next link in the chain
        // starts only after this.
        playerVisorSpriteRenderer.gameObject.transform.localScale = new Vector2(defaultHelmetSize.x / texture2d.width, defaultHelmetSize.y / texture2d.height) * (isGirl ? defaultFemaleHelmetScale : defaultHelmetScale);

		LoadIconTextureFromServer(iconUnlockableId);
    }

    public void LoadIconTextureFromServer(string unlockableId) {
		Unlockable unlockable = agentStoreUnlockables.GetUnlockableById(unlockableId);

		string selectedUrl = string.Empty;

		switch(quality) {
			case Quality.High:
				selectedUrl = unlockable.icon_3_mq_url;
				break;
			case Quality.Medium:
				selectedUrl = unlockable.icon_3_mq_url;
				break;
			case Quality.Low:
				selectedUrl = unlockable.icon_3_lq_url;
				break;
		}

		StartCoroutine(DownloadImage(selectedUrl, "Icon"));
	}

    public void SetUpIcon(Texture2D texture2d) {
        Sprite sprite = Sprite.Create(texture2d, new Rect(0, 0, texture2d.width, texture2d.height), new Vector2(.5f, .5f));
        playerIconSpriteRenderer.sprite = sprite;

        playerIconSpriteRenderer.gameObject.transform.localScale = new Vector2(defaultIconSize.x / texture2d.width, defaultIconSize.y / texture2d.height) * defaultIconScale;

        // Last download in the chain; SetPattern starts nothing further.
        LoadPatternTextureFromServer(patternUnlockableId);
    }

    public void LoadPatternTextureFromServer(string unlockableId) {
		Unlockable unlockable = agentStoreUnlockables.GetUnlockableById(unlockableId);

		string selectedUrl = string.Empty;

		switch(quality) {
			case Quality.High:
				selectedUrl = isGirl ? unlockable.jetpack_party_female_mq_url : unlockable.jetpack_party_mq_url;
				break;
			case Quality.Medium:
				selectedUrl = isGirl ? unlockable.jetpack_party_female_mq_url : unlockable.jetpack_party_mq_url;
				break;
			case Quality.Low:
				selectedUrl = isGirl ? unlockable.jetpack_party_female_lq_url : unlockable.jetpack_party_lq_url;
				break;
		}

		StartCoroutine(DownloadImage(selectedUrl, "Pattern"));
    }

    public void SetPattern(Texture2D texture2d) {
        Sprite sprite = Sprite.Create(texture2d, new Rect(0, 0, texture2d.width, texture2d.height), new Vector2(.5f, .5f));
        playerPatternSpriteRenderer.sprite = sprite;

        var defaultSize = isGirl ? defaultFemalePatternSize : defaultPatternSize;

        playerPatternSpriteRenderer.gameObject.transform.localScale = new Vector2(defaultSize.x / texture2d.width, defaultSize.y / texture2d.height) * (!isGirl ? defaultPatternScale : defaultFemalePatternScale);
    }

    public void SetupRemotePlayerVisual() {
        // Parses the string property; "True" or "False" in any case works, and other text throws
        // FormatException.
        isGirl = bool.Parse((string) photonView.owner.CustomProperties["is_girl"]);
        SetupPlayerBaseSettings(isGirl);

        iconUnlockableId = (string) photonView.owner.CustomProperties["IconId"];
        patternUnlockableId = (string) photonView.owner.CustomProperties["PatternId"];

        // Remote color arrives as an unlockable id that resolves to hex_color, while the local
        // path reads hex directly.
        Unlockable primaryColorUnlockable = agentStoreUnlockables.GetUnlockableById((string) photonView.owner.CustomProperties["PrimaryColorId"]);

        SetUpPrimaryColor(primaryColorUnlockable.hex_color);
        LoadVisorTextureFromServer((string) photonView.owner.CustomProperties["VisorId"]);
    }

    public void SetupPlayerBaseSettings(bool isGirl) {
        if(isGirl) {
            playerBaseSpriteRenderer.sprite = femaleBaseSprite;
            playerVisorSpriteRenderer.transform.localPosition = new Vector3(0, 3.45f, 0);
            playerVisorSpriteRenderer.transform.localScale = new Vector3(0.52f, 0.49f, 0.65f);
        } else {
            playerBaseSpriteRenderer.sprite = maleBaseSprite;
            playerVisorSpriteRenderer.transform.localPosition = new Vector3(-0.26f, 3, 0);
            playerVisorSpriteRenderer.transform.localScale = new Vector3(-0.72f, 0.72f, 0.85f);
        }
    }

    IEnumerator DownloadImage(string url, string name) {
		// Placeholder only; loading the download into it replaces its size.
		Texture2D tex = new Texture2D(4, 4, TextureFormat.DXT1, false);

		bool fromCache = false;

		// CheckCache returns the address to fetch and sets fromCache; only a fresh download with
		// no error is written back to the cache.
		WWW www = new WWW(Singleton<CacheController>.Instance.CheckCache(url, ref fromCache));
		yield return www;

		if(!fromCache && string.IsNullOrEmpty(www.error)) { //SAVE IMAGE BECAUSE IT DOESN'T EXIST ON CACHE
			Singleton<CacheController>.Instance.SaveInCache(url, www);
		}

		www.LoadImageIntoTexture(tex);

		switch(quality) {
			case Quality.High:
				tex.filterMode = FilterMode.Trilinear;
				tex.anisoLevel = 8;
				break;
			case Quality.Medium:
				tex.filterMode = FilterMode.Bilinear;
				tex.anisoLevel = 4;
				break;
			// Low sets point filtering and leaves anisoLevel as it is.
			case Quality.Low:
				tex.filterMode = FilterMode.Point;
				break;
		}

		// The name picks the setter that continues the chain; any other name downloads and stops
		// there.
		if(name.Equals("Icon")) {
			SetUpIcon(tex);
		} else if(name.Equals("Visor")) {
			SetVisor(tex);
		} else if(name.Equals("Pattern")) {
			SetPattern(tex);
		}
	}

	public void QualityChanged(Quality quality) {
		// Repeats of the current quality are ignored, so downloads are not restarted for nothing.
		if(this.quality == quality) {
			return;
		}

		this.quality = quality;

		// Cancels any download still running so an older chain cannot finish with textures of the
		// old quality; the rebuild then starts again from the visor.
		StopAllCoroutines();

		bool isLocal = photonView.owner.Equals(PhotonNetwork.player);

		if(isLocal) {
			SetupLocalPlayerVisuals();
		} else {
			SetupRemotePlayerVisual();
		}
	}
}
