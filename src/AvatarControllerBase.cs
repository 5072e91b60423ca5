/*
 * Shows a player's avatar in a UI built from child images named AvatarBase, AvatarVisor,
 * AvatarIcon, AvatarPattern and Ring. It can show the local student, a leaderboard entry or a
 * multiplayer participant. Each Display method sets the gender, colors the icon, ring and pattern,
 * stores the icon and pattern ids, then starts the visor download. When the visor texture arrives,
 * DownloadImage hands it to SetupVisor, which starts the icon download; SetUpIcon in turn starts
 * the pattern download, so the three textures arrive in a fixed order. Subclasses supply the
 * per-screen layout through SetupAvatarBaseSetting and may hook the Setup methods.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

public abstract class AvatarControllerBase : MonoBehaviour
{
    [HideInInspector]
    public Image visorImage;

    [HideInInspector]
    public Image avatarBase;
    [HideInInspector]
    public Image iconImage;
    [HideInInspector]
    public Image patternImage;
    [HideInInspector]
    public Sprite femaleAvatarSprite;
    [HideInInspector]
    public Sprite maleAvatarSprite;
    [HideInInspector]
    public AgentStoreUserEquipUnlockables agentStoreUserEquipUnlockables;
    [HideInInspector]
    public AgentStoreUnlockables agentStoreUnlockables;
    [HideInInspector]
    public LeaderboardPlayersEquipUnlockables leaderBoardPlayerEquipUnlockables;
    [HideInInspector]
    public ProceduralImage ringProceduralImage;
    [HideInInspector]
    public Sprite transparentSprite;
    [HideInInspector]
    public Quality quality;
    

    [HideInInspector]
    public RectTransform visorRectTransform;
    [HideInInspector]
    public RectTransform avatarBaseRectTransform;


    /// <summary>
    /// These ids are read by the download chain and by OnQualityChange when it rebuilds the avatar.
    /// </summary>
    [HideInInspector]
    public string iconUnlockableId;
    [HideInInspector]
    public string patternUnlockableId;
    [HideInInspector]
    public string colorUnlockableId;
    /// <summary>
    /// Holds the last primary color, written by the hex overload of SetUpPrimaryColor and by the
    /// Color overload of DisplayMultiplayerAvatar.
    /// </summary>
    [HideInInspector]
    public Color color;

    [HideInInspector]
    public string visorUnlockableId;

    [HideInInspector]
    public string currentStudentId;
    [HideInInspector]
    public bool isGirl;
    [HideInInspector]
    public bool isLocalPlayer;
    /// <summary>
    /// Set by DisplayMultiplayerAvatar; OnQualityChange rebuilds the avatar only while this is
    /// true.
    /// </summary>
    [HideInInspector]
    public bool isAvatarDisplayed;

    [HideInInspector]
    public MultiplayerGameEquipUnlockablesForPlayer multiplayerGameEquipUnlockablesForPlayer;

    /// <summary>
    /// Looks up children by exact name; if a child is missing, Find returns null and the
    /// GetComponent call on it throws. The quality field is read once here and afterwards changed
    /// only by the subclasses' QualityChanged.
    /// </summary>
    public virtual void Awake()
    {

        multiplayerGameEquipUnlockablesForPlayer = Resources.Load<MultiplayerGameEquipUnlockablesForPlayer>("ScriptableObjects/RankingMultiplayerGameEquipUnlockablesForPlayer");

        avatarBase = transform.Find("AvatarBase").GetComponent<Image>();
        visorImage = transform.Find("AvatarVisor").GetComponent<Image>();

        iconImage = transform.Find("AvatarIcon").GetComponent<Image>();

        patternImage = transform.Find("AvatarPattern").GetComponent<Image>();
        ringProceduralImage = transform.Find("Ring").GetComponent<ProceduralImage>();
        transparentSprite = Resources.Load<Sprite>("Images/100X100_blank_image");

        femaleAvatarSprite = Resources.Load<Sprite>("Images/Template Files/avatar-girl");
        maleAvatarSprite = Resources.Load<Sprite>("Images/Template Files/avatar-boy");

        agentStoreUserEquipUnlockables = Resources.Load<AgentStoreUserEquipUnlockables>("ScriptableObjects/AgentStoreUseEquipUnlockables");
        agentStoreUnlockables = Resources.Load<AgentStoreUnlockables>("ScriptableObjects/AgentStoreUnlockables");
        quality = Singleton<QualityController>.Instance.GetQuality();
        visorRectTransform = visorImage.GetComponent<RectTransform>();
        avatarBaseRectTransform = avatarBase.GetComponent<RectTransform>();
    }
    public abstract void SetupAvatarBaseSetting();
  
    public void OnDisbale()
    {
        StopAllCoroutines();
    }
    public virtual void DisplayLocalAvatar()
    {
        // Cancels pending downloads so that a chain started for an earlier avatar cannot overwrite
        // the sprites this call loads.
        StopAllCoroutines();
        isGirl = Singleton<Data>.Instance.currentStudent.is_girl;
        SetUpPrimaryColor(agentStoreUserEquipUnlockables.GetPrimaryColor());
        // StartCoroutine runs DownloadImage only up to its first yield, so the icon and pattern
        // ids below are assigned before SetupVisor and SetUpIcon read them.
        LoadVisorTextureFromServer(agentStoreUserEquipUnlockables.GetUserEquippedUnlockableUnlockableIdByCategoryUID("VISOR"), Singleton<Data>.Instance.currentStudent.is_girl);
        iconUnlockableId = agentStoreUserEquipUnlockables.GetUserEquippedUnlockableUnlockableIdByCategoryUID("ICON");
        patternUnlockableId = agentStoreUserEquipUnlockables.GetUserEquippedUnlockableUnlockableIdByCategoryUID("ASTROPATTERN");



    }
    /// <summary>
    /// Same steps as the parameterless overload, but tints with the given team color instead of the
    /// equipped primary color.
    /// </summary>
    public virtual void DisplayLocalAvatar(Color teamColor)
    {
        StopAllCoroutines();
        isGirl = Singleton<Data>.Instance.currentStudent.is_girl;
        SetUpPrimaryColor(teamColor);
        LoadVisorTextureFromServer(agentStoreUserEquipUnlockables.GetUserEquippedUnlockableUnlockableIdByCategoryUID("VISOR"), Singleton<Data>.Instance.currentStudent.is_girl);
        iconUnlockableId = agentStoreUserEquipUnlockables.GetUserEquippedUnlockableUnlockableIdByCategoryUID("ICON");
        patternUnlockableId = agentStoreUserEquipUnlockables.GetUserEquippedUnlockableUnlockableIdByCategoryUID("ASTROPATTERN");
    }

    /// <summary>
    /// Re-enables every image, because the leaderboard Clear disables them, then shows the
    /// student's equipped items from leaderBoardPlayerEquipUnlockables, which base Awake does not
    /// load.
    /// </summary>
    public virtual void DisplayLeaderboardAvatar(string studentId)
    {
        currentStudentId = studentId;

        avatarBase.enabled = true;
        iconImage.enabled = true;
        patternImage.enabled = true;
        visorImage.enabled = true;
        ringProceduralImage.enabled = true;

        isGirl = Singleton<Data>.Instance.currentLeaderboard.PlayerGender(currentStudentId);
        SetUpPrimaryColor(leaderBoardPlayerEquipUnlockables.GetPrimayColorByStudentId(currentStudentId));
        LoadVisorTextureFromServer(leaderBoardPlayerEquipUnlockables.GetVisorByStudentId(currentStudentId).id, isGirl);
        iconUnlockableId = leaderBoardPlayerEquipUnlockables.GetIconByStudentId(currentStudentId).id;
        patternUnlockableId = leaderBoardPlayerEquipUnlockables.GetPatternByStudentId(currentStudentId).id;
    }

    /// <summary>
    /// For the local player the passed ids are ignored and the equipped items are shown. For anyone
    /// else, the color id is resolved to an unlockable whose hex_color tints the avatar. The visor
    /// is chosen with the isGirl field rather than the parameter, so a caller must set the field
    /// first, as LobbyAvatarController does.
    /// </summary>
    public virtual void DisplayMultiplayerAvatar(string studentId, bool isLocal, string colorId, string iconId, string visorId, string patternId, bool isGirl)
    {
        isAvatarDisplayed = true;
        isLocalPlayer = isLocal;

        if (isLocalPlayer)
        {
            DisplayLocalAvatar();
        }
        else
        {
            // colorId is kept in colorUnlockableId so that OnQualityChange can replay this
            // overload.
            Unlockable unlockable = agentStoreUnlockables.GetUnlockableById(colorId);

            iconUnlockableId = iconId;
            patternUnlockableId = patternId;
            visorUnlockableId = visorId;
            colorUnlockableId = colorId;

            SetUpPrimaryColor(unlockable.hex_color);
            LoadVisorTextureFromServer(visorId, this.isGirl);

        }
    }

    /// <summary>
    /// Team-color variant: it stores the color in the color field and leaves colorUnlockableId as
    /// it was.
    /// </summary>
    public virtual void DisplayMultiplayerAvatar(string studentId, bool isLocal, Color teamColor, string iconId, string visorId, string patternId, bool isGirl)
    {
        isAvatarDisplayed = true;
        isLocalPlayer = isLocal;

        if (isLocalPlayer)
        {
            DisplayLocalAvatar(teamColor);
        }
        else
        {
            iconUnlockableId = iconId;
            patternUnlockableId = patternId;
            visorUnlockableId = visorId;
            color = teamColor;

            SetUpPrimaryColor(color);
            LoadVisorTextureFromServer(visorId, this.isGirl);

        }
    }

    /// <summary>
    /// Placeholder look while downloads run: the base and ring become half-transparent white and
    /// the three sprites become the blank sprite. Icon and pattern colors are left as they were.
    /// </summary>
    public void ResetAvatarVisuals()
    {
        Color temp = new Color(1, 1, 1, 0.5f);
        avatarBase.color = temp;
        visorImage.sprite = transparentSprite;
        iconImage.sprite = transparentSprite;
        patternImage.sprite = transparentSprite;
        ringProceduralImage.color = temp;
    }
    /// <summary>
    /// Only when player quits
    /// </summary>
    public void OnQuitPlayer()
    {
        // Keeps each image's RGB and only sets alpha to 0.5; for example, a ring at (1, 0, 0, 1)
        // becomes (1, 0, 0, 0.5).
        avatarBase.color = new Color(avatarBase.color.r, avatarBase.color.g, avatarBase.color.b, 0.5f);
        visorImage.color = new Color(visorImage.color.r, visorImage.color.g, visorImage.color.b, 0.5f);
        iconImage.color = new Color(iconImage.color.r, iconImage.color.g, iconImage.color.b, 0.5f);
        patternImage.color = new Color(patternImage.color.r, patternImage.color.g, patternImage.color.b, 0.5f);
        ringProceduralImage.color = new Color(ringProceduralImage.color.r, ringProceduralImage.color.g, ringProceduralImage.color.b, 0.5f);

    }

    public virtual void Clear()
    {

    }
    /// <summary>
    /// Adds the '#' prefix, so the argument is a bare hex value such as FF8800. The parsed value
    /// goes into the color field and then onto the icon, ring and pattern.
    /// </summary>
    public virtual void SetUpPrimaryColor(string hexaColor)
    {
        ColorUtility.TryParseHtmlString("#" + hexaColor, out color);
        iconImage.color = color;
        ringProceduralImage.color = color;
        patternImage.color = color;
    }
    /// <summary>
    /// Colors the same three images; the parameter hides the color field, so that field stays
    /// unchanged.
    /// </summary>
    public virtual void SetUpPrimaryColor(Color color)
    {
        iconImage.color = color;
        ringProceduralImage.color = color;
        patternImage.color = color;
    }

    /// <summary>
    /// Picks the visor URL by quality and gender: High and Medium both use the mq URLs and Low uses
    /// the lq URLs, with the female variants when isGirl is true. Any other quality value leaves
    /// the URL empty.
    /// </summary>
    public virtual void LoadVisorTextureFromServer(string unlockableId, bool isGirl)
    {
        Unlockable unlockable = agentStoreUnlockables.GetUnlockableById(unlockableId);
        string textureUrl=string.Empty;
        switch (quality)
        {
            case Quality.High :
                textureUrl=isGirl== false ? unlockable.avatar_mq_url : unlockable.avatar_female_mq_url;
                break;
            case Quality.Medium :
                textureUrl = isGirl == false ? unlockable.avatar_mq_url : unlockable.avatar_female_mq_url;
                break;
            case Quality.Low:
                textureUrl = isGirl == false ? unlockable.avatar_lq_url : unlockable.avatar_female_lq_url;
                break;
        }
        StartCoroutine(DownloadImage(textureUrl, "Visor"));

    }

    /// <summary>
    /// Builds a sprite covering the whole texture with a centered pivot and sets the base back to
    /// opaque white after ResetAvatarVisuals. It then starts the icon download with
    /// iconUnlockableId.
    /// </summary>
    public virtual void SetupVisor(Texture2D texture2d)
    {

        visorImage.sprite = Sprite.Create(texture2d, new Rect(0.0f, 0.0f, texture2d.width, texture2d.height), new Vector2(0.5f, 0.5f));

        avatarBase.color = Color.white;
        avatarBase.enabled = true;
        LoadIconTextureFromServer(iconUnlockableId);
    }
    /// <summary>
    /// Uses the same quality rule as the visor, applied to the icon URLs.
    /// </summary>
    public virtual void LoadIconTextureFromServer(string unlockableId)
    {

        Unlockable unlockable = agentStoreUnlockables.GetUnlockableById(unlockableId);
        string textureUrl = string.Empty;
        switch (quality)
        {
            case Quality.High:
                textureUrl = unlockable.icon_mq_url;
                break;
            case Quality.Medium:
                textureUrl = unlockable.icon_mq_url;
                break;
            case Quality.Low:
                textureUrl = unlockable.icon_lq_url;
                break;
        }

        StartCoroutine(DownloadImage(textureUrl, "Icon"));
    }
    /// <summary>
    /// Continues the chain with the pattern download, passing the isGirl field.
    /// </summary>
    public virtual void SetUpIcon(Texture2D texture2d)
    {
        iconImage.sprite = Sprite.Create(texture2d, new Rect(0.0f, 0.0f, texture2d.width, texture2d.height), new Vector2(0.5f, 0.5f));

        LoadPatternTextureFromServer(patternUnlockableId, isGirl);


    }
    /// <summary>
    /// Pattern URLs come from the same avatar URL fields as the visor, chosen by quality and
    /// gender.
    /// </summary>
    public virtual void LoadPatternTextureFromServer(string unlockableId, bool isGirl)
    {

        Unlockable unlockable = agentStoreUnlockables.GetUnlockableById(unlockableId);
        string textureUrl = string.Empty;
        switch (quality)
        {
            case Quality.High:
                textureUrl = isGirl == false ? unlockable.avatar_mq_url : unlockable.avatar_female_mq_url;
                break;
            case Quality.Medium:
                textureUrl = isGirl == false ? unlockable.avatar_mq_url : unlockable.avatar_female_mq_url;
                break;
            case Quality.Low:
                textureUrl = isGirl == false ? unlockable.avatar_lq_url : unlockable.avatar_female_lq_url;
                break;
        }

        StartCoroutine(DownloadImage(textureUrl, "Pattern"));
    }


    /// <summary>
    /// Last link of the chain; nothing further is started.
    /// </summary>
    public virtual void SetupPattern(Texture2D texture2d)
    {
        patternImage.sprite = Sprite.Create(texture2d, new Rect(0.0f, 0.0f, texture2d.width, texture2d.height), new Vector2(0.5f, 0.5f));
    }
    /// <summary>
    /// Coroutine that fetches one image and routes it by name: Icon goes to SetUpIcon, Pattern to
    /// SetupPattern, and any other name to SetupVisor.
    /// </summary>
    public IEnumerator DownloadImage(string url, string name)
    {

        // The 4x4 size is only a starting point; LoadImageIntoTexture replaces it with the
        // downloaded image's size.
        Texture2D tex = new Texture2D(4, 4, TextureFormat.RGBA32, false);

        bool fromCache = false;
        // CheckCache returns the address to load and sets fromCache when that address points at a
        // cached copy.
        var www = new WWW(Singleton<CacheController>.Instance.CheckCache(url, ref fromCache));

        yield return www;
        // Only fresh downloads without an error are written to the cache, so a copy already loaded
        // from the cache is not stored again.
        if (!fromCache && string.IsNullOrEmpty(www.error)) 
            Singleton<CacheController>.Instance.SaveInCache(url, www);
        www.LoadImageIntoTexture(tex);

        // Sampling follows quality: trilinear with anisotropy 8 for High, bilinear with 4 for
        // Medium, and point filtering for Low.
        switch (quality)
        {
            case Quality.High:
                tex.filterMode = FilterMode.Trilinear;
                tex.anisoLevel = 8;
                break;
            case Quality.Medium:
                tex.filterMode = FilterMode.Bilinear;
                tex.anisoLevel = 4;
                break;
            case Quality.Low:
                tex.filterMode = FilterMode.Point;
                break;
        }



        if (name.Equals("Icon"))
        {
            SetUpIcon(tex);

        }
        else if (name.Equals("Pattern"))
        {
            SetupPattern(tex);
        }
        else
            SetupVisor(tex);
    }


    /// <summary>
    /// Replays the hex-color overload with the stored ids and flags; for the local player this goes
    /// back to DisplayLocalAvatar.
    /// </summary>
    public void OnQualityChange()
    {
        if (isAvatarDisplayed)
        {
            DisplayMultiplayerAvatar(currentStudentId, isLocalPlayer, colorUnlockableId, iconUnlockableId, visorUnlockableId, patternUnlockableId, isGirl);
        }
    }

}
