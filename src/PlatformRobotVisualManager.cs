/*
 * Dresses the player robot with the user's equipped pattern, visor and icon images and tints its
 * booster particles with the student's colour. Start begins a chain: the pattern download ends in
 * SetRobotPattern, which starts the visor download, and the visor handler starts the icon
 * download. The three images therefore load one after another. Each download goes through
 * DownloadImage, which uses the cache controller, applies quality-based filtering and dispatches
 * by a name string. A quality change stops any running download and restarts the chain from the
 * pattern.
 */
using UnityEngine;
using System.Collections;

public class PlatformRobotVisualManager : MonoBehaviour, IQualitySubscriber
{
    private ParticleSystem Booster;

    private SpriteRenderer iconRenderer;
    private SpriteRenderer visorRenderer;
    private SpriteRenderer patternRenderer;

    private AgentStoreUserEquipUnlockables agentStoreUserEquipUnlockables;
    private AgentStoreUnlockableCategory agentStoreUnlockableCategory;
    private AgentStoreUnlockables agentStoreUnlockables;

    /// <summary>
    /// Scales any downloaded pattern to cover the area a 128 by 184 image would at scale 2.4.
    /// </summary>
    private Vector2 defaultPatternSize = new Vector2(128, 184);
    private Vector2 defaultPatternScale = new Vector2(2.4f, 2.4f);

    private Vector2 defaultIconSize = new Vector2(333, 333);
    /// <summary>
    /// The negative x scale mirrors the icon horizontally.
    /// </summary>
    private Vector2 defaultIconScale = new Vector2(-0.36784f, 0.36784f);

    private Quality quality;

    void Awake()
    {
        Booster = transform.Find("Booster").GetComponent<ParticleSystem>();
        patternRenderer = transform.Find("pattern").GetComponent<SpriteRenderer>();
        visorRenderer = transform.Find("Visor").GetComponent<SpriteRenderer>();
        iconRenderer = transform.Find("Icon").GetComponent<SpriteRenderer>();

        agentStoreUserEquipUnlockables = Resources.Load<AgentStoreUserEquipUnlockables>("ScriptableObjects/AgentStoreUseEquipUnlockables");
        agentStoreUnlockableCategory = Resources.Load<AgentStoreUnlockableCategory>("ScriptableObjects/AgentStoreUnlockableCategories");
        agentStoreUnlockables = Resources.Load<AgentStoreUnlockables>("ScriptableObjects/AgentStoreUnlockables");

        // The subscription's return value is not used; the quality is read separately right after.
        Singleton<QualityController>.Instance.Subscribe(this, gameObject);
        quality = Singleton<QualityController>.Instance.GetQuality();
    }

    // Use this for initialization
    void Start()
    {
        string charColor = Singleton<Data>.Instance.currentStudent.color;
        Color _c = SyneZa.BMColor.CharacterColorFromString(charColor);
        ParticleSystem.MainModule settings = Booster.main;
        // Booster particles range from three times the character colour, which may exceed 1 per
        // channel, down to the plain colour.
        settings.startColor = new ParticleSystem.MinMaxGradient(new Color(_c.r * 3f, _c.g * 3f, _c.b * 3f), _c);

        LoadPatternTextureFromServer();
        SetColorOnIconAndPattern();

        // Disabling the component stops Unity calling its update methods but does not stop
        // coroutines already started, so the download chain continues.
        this.enabled = false;
    }

    public void LoadPatternTextureFromServer()
    {
        string ID = agentStoreUserEquipUnlockables.GetUserEquippedUnlockableUnlockableIdByCategoryUID("BOTPATTERN");
        Unlockable unlockable = agentStoreUnlockables.GetUnlockableById(ID);

        string url = string.Empty;
        // High and Medium both use the medium-quality URL and Low uses the low-quality one. Any
        // other value leaves the URL empty.
        switch (Singleton<QualityController>.Instance.GetQuality())
        {
            case Quality.High:
                url = unlockable.robot_mq_url;
                break;
            case Quality.Medium:
                url = unlockable.robot_mq_url;
                break;
            case Quality.Low:
                url = unlockable.robot_lq_url;
                break;
        }
        StartCoroutine(DownloadImage(url, "Pattern"));
    }

    public void LoadIconTextureFromServer()
    {
        string ID = agentStoreUserEquipUnlockables.GetUserEquippedUnlockableUnlockableIdByCategoryUID("ICON");
        Unlockable unlockable = agentStoreUnlockables.GetUnlockableById(ID);

        string url = string.Empty;
        switch (Singleton<QualityController>.Instance.GetQuality())
        {
            case Quality.High:
                url = unlockable.icon_mq_url;
                break;
            case Quality.Medium:
                url = unlockable.icon_mq_url;
                break;
            case Quality.Low:
                url = unlockable.icon_lq_url;
                break;
        }
        StartCoroutine(DownloadImage(url, "Icon"));
    }

    public void LoadVisorTextureFromServer()
    {
        // Like the pattern, the visor uses its unlockable's robot URLs, while the icon uses the
        // icon URLs.
        string ID = agentStoreUserEquipUnlockables.GetUserEquippedUnlockableUnlockableIdByCategoryUID("VISOR");
        Unlockable unlockable = agentStoreUnlockables.GetUnlockableById(ID);

        string url = string.Empty;
        switch (Singleton<QualityController>.Instance.GetQuality())
        {
            case Quality.High:
                url = unlockable.robot_mq_url;
                break;
            case Quality.Medium:
                url = unlockable.robot_mq_url;
                break;
            case Quality.Low:
                url = unlockable.robot_lq_url;
                break;
        }
        StartCoroutine(DownloadImage(url, "Visor"));
    }

    public void SetRobotPattern(Texture2D texture2d)
    {
        Sprite sprite = Sprite.Create(texture2d, new Rect(0, 0, texture2d.width, texture2d.height), new Vector2(.5f, .5f));

        patternRenderer.sprite = sprite;
        // Vector2 times Vector2 multiplies component-wise: a 256 by 368 texture gives (0.5, 0.5)
        // times 2.4, a local scale of 1.2 on both axes.
        patternRenderer.gameObject.transform.localScale = new Vector2(
            defaultPatternSize.x / texture2d.width,
            defaultPatternSize.y / texture2d.height) * defaultPatternScale;

        // Starting the visor download here chains the second image after the pattern.
        LoadVisorTextureFromServer();
    }

    public void SetRobotVisor(Texture2D texture2d)
    {
        Sprite sprite = Sprite.Create(texture2d, new Rect(0, 0, texture2d.width, texture2d.height), new Vector2(.5f, .5f));

        visorRenderer.sprite = sprite;

        // The icon is the last step of the chain.
        LoadIconTextureFromServer();
    }

    public void SetUpIcon(Texture2D texture2d)
    {
        Sprite sprite = Sprite.Create(texture2d, new Rect(0, 0, texture2d.width, texture2d.height), new Vector2(.5f, .5f));

        iconRenderer.sprite = sprite;

        // A 666-pixel-wide icon gives 333/666 * -0.36784 = -0.18392 on x.
        iconRenderer.gameObject.transform.localScale = new Vector2(
          defaultIconSize.x / texture2d.width,
          defaultIconSize.y / texture2d.height) * defaultIconScale;
    }

    public void SetColorOnIconAndPattern()
    {
        Color color;
        // The stored primary colour is hex without a leading '#', which is added here for the
        // parser.
        ColorUtility.TryParseHtmlString("#" + agentStoreUserEquipUnlockables.GetPrimaryColor(), out color);
        patternRenderer.color = color;
        iconRenderer.color = color;
    }

    IEnumerator DownloadImage(string url, string name)
    {
        // The 4 by 4 texture is a placeholder; LoadImageIntoTexture replaces its size and format
        // with the downloaded image's.
        Texture2D tex = new Texture2D(4, 4, TextureFormat.DXT1, false);

        var fromCache = false;
        // CheckCache returns the address to load from and sets fromCache when it gives a cached
        // copy.
        var www = new WWW(Singleton<CacheController>.Instance.CheckCache(url, ref fromCache));

        yield return www;

        // Only fresh downloads without an error are written to the cache.
        if (!fromCache && string.IsNullOrEmpty(www.error))
            Singleton<CacheController>.Instance.SaveInCache(url, www);

        www.LoadImageIntoTexture(tex);
        switch (Singleton<QualityController>.Instance.GetQuality())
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
        // The name string picks the handler, and the pattern and visor handlers start the next
        // download. The strings must match the three values passed by the Load methods.
        if (name.Equals("Pattern"))
        {
            SetRobotPattern(tex);
        }
        else if (name.Equals("Icon"))
        {
            SetUpIcon(tex);
        }
        else if (name.Equals("Visor"))
        {
            SetRobotVisor(tex);
        }
    }

    public void QualityChanged(Quality quality)
    {
        if (this.quality != quality)
        {
            this.quality = quality;
            // Stopping all coroutines abandons the current chain before restarting it from the
            // pattern, so all three images are fetched again at the new quality.
            StopAllCoroutines();
            LoadPatternTextureFromServer();
        }
    }
}
