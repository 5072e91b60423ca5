/*
 * Shows the player's equipped spaceship pattern and icon on a dashboard, both tinted with the
 * primary color. On enable, and on any change of the shared quality setting, it cancels running
 * downloads, starts the pattern download and applies the color. Once the pattern texture is set,
 * the icon download starts, so the two requests run one after the other. Downloads pass through
 * the cache controller and receive texture filtering that matches the current quality.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DashboardSpaceShipController : MonoBehaviour,IQualitySubscriber{
    private AgentStoreUserEquipUnlockables agentStoreUserEquipUnlockables;
    private AgentStoreUnlockableCategory agentStoreUnlockableCategory;
    private AgentStoreUnlockables agentStoreUnlockables;
    private Student student;
    private Image patternImage;
    private Image iconImage;
    private Quality quality;

    public void Awake ()  {
        agentStoreUserEquipUnlockables = Resources.Load<AgentStoreUserEquipUnlockables>("ScriptableObjects/AgentStoreUseEquipUnlockables");
        agentStoreUnlockableCategory = Resources.Load<AgentStoreUnlockableCategory>("ScriptableObjects/AgentStoreUnlockableCategories");
        agentStoreUnlockables = Resources.Load<AgentStoreUnlockables>("ScriptableObjects/AgentStoreUnlockables");
        // The children named SpaceShipePattern and Icon are required; if one is missing, Find
        // returns null and GetComponent throws.
        patternImage = transform.Find("SpaceShipePattern").GetComponent<Image>();
        iconImage = transform.Find("Icon").GetComponent<Image>();

        //quality
        Singleton<QualityController>.Instance.Subscribe(this, this.gameObject);
        // Read once here, then kept current through QualityChanged.
        quality = Singleton<QualityController>.Instance.GetQuality();
    }

    public void OnEnable()  {
        SetupSpaceShipUnlockables();
    }

    public void OnDisbale() {
        StopAllCoroutines();
    }

    public void SetupSpaceShipUnlockables(){
        // Cancelling first keeps a download started at a previous quality from landing after the
        // reload.
        StopAllCoroutines();
        LoadPatternTextureFromServer();
        SetColorOnIconAndPattern();
    }
    
    public void SetUpPattern(Texture2D texture2d){
        Sprite sprite = Sprite.Create(texture2d, new Rect(0,0, texture2d.width, texture2d.height), new Vector2(0.5f,0.5f));
        patternImage.sprite=sprite;
        // Setting the pattern triggers the icon download, which keeps the two requests sequential.
        LoadIconFromServer();
    }

    public void LoadPatternTextureFromServer(){
        string _UID=agentStoreUserEquipUnlockables.GetUserEquippedUnlockableUnlockableIdByCategoryUID("SHIPPATTERN");
        Unlockable _gameObjectPatternUnlockable=agentStoreUnlockables.GetUnlockableById(_UID);
        string _url=string.Empty;
        // High and Medium both use the medium quality URL and Low uses the low quality one; any
        // other level leaves the URL empty.
        switch(quality){
            case Quality.High:
            case Quality.Medium:
                _url=   _gameObjectPatternUnlockable.spaceship_mq_url;
                break;
            case Quality.Low:
                _url=_gameObjectPatternUnlockable.spaceship_lq_url;
                break;
        }
        StartCoroutine(DownloadImage(_url,false));
    }

    public void LoadIconFromServer(){
        string _UID=agentStoreUserEquipUnlockables.GetUserEquippedUnlockableUnlockableIdByCategoryUID("ICON");
        Unlockable _gameObjectPatternUnlockable=agentStoreUnlockables.GetUnlockableById(_UID);
        string _url=string.Empty;
        switch(quality){
            case Quality.High:
            case Quality.Medium:
                _url=_gameObjectPatternUnlockable.icon_mq_url;
                break;
            case Quality.Low:
                _url=_gameObjectPatternUnlockable.icon_lq_url;
                break;
        }
        StartCoroutine(DownloadImage(_url,true));
    }

    public void SetUpIcon(Texture2D texture2d){
        Sprite sprite = Sprite.Create(texture2d, new Rect(0,0, texture2d.width, texture2d.height), new Vector2(0.5f,0.5f));
        iconImage.sprite=sprite;
    }

    public void SetColorOnIconAndPattern(){
        Color _color;
        // The stored color is hex without '#', so the prefix is added before parsing.
        ColorUtility.TryParseHtmlString("#"+agentStoreUserEquipUnlockables.GetPrimaryColor(), out _color);
        patternImage.color = _color;
        iconImage.color = _color;
    }

    private IEnumerator DownloadImage(string url,bool isIcon){
        // Placeholder size; LoadImageIntoTexture resizes the texture to the downloaded image.
        Texture2D tex= new Texture2D(4, 4, TextureFormat.ARGB32, false);
        bool _fromCache=false;
        // CheckCache picks the address to load and flags cache hits. Only fresh, error-free
        // downloads are stored, under the original url.
        WWW www = new WWW(Singleton<CacheController>.Instance.CheckCache(url, ref _fromCache));
        yield return www;
        if(!_fromCache)
            if(string.IsNullOrEmpty(www.error)){
                Singleton<CacheController>.Instance.SaveInCache(url, www);
            }
        www.LoadImageIntoTexture(tex);
        // Filtering follows quality: trilinear at anisotropy 8 for High, bilinear at 4 for Medium,
        // point for Low.
        switch(quality){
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
        // The flag routes the texture: true goes to the icon, false goes to the pattern, whose
        // setter then starts the icon download.
        if(isIcon)
            SetUpIcon(tex);
        else
            SetUpPattern(tex);
    }
     /// <summary>
     /// Reloads only when the level differs from the stored one.
     /// </summary>
     public void QualityChanged(Quality quality) {
        if (this.quality == quality) return;
        this.quality = quality;
        SetupSpaceShipUnlockables();
    }
}
