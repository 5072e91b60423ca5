/*
 * Shows the player's equipped robot customisation on a dashboard: a pattern, a visor and an icon
 * image, with the pattern and icon tinted in the primary color. On enable, and whenever the shared
 * quality setting changes, it cancels running downloads, starts the pattern download and applies
 * the color. The downloads form a chain: setting the pattern starts the visor download, and
 * setting the visor starts the icon download, so only one request runs at a time. Each download
 * goes through the cache controller, gets texture filtering that matches the current quality, and
 * is routed back to its image by a string tag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DashboardRobotController : MonoBehaviour,IQualitySubscriber{
    private AgentStoreUserEquipUnlockables agentStoreUserEquipUnlockables;
    private AgentStoreUnlockableCategory agentStoreUnlockableCategory;
    private AgentStoreUnlockables agentStoreUnlockables;
    private Student student;
    private Image robotPatternImage;
    private Image iconImage;
    private Image visorImage;
    /// <summary>
    /// Last quality level seen. It picks between the medium and low quality URLs and the texture
    /// filtering, and QualityChanged compares against it to skip redundant reloads.
    /// </summary>
    private Quality quality;

    public void Awake ()  {
        agentStoreUserEquipUnlockables = Resources.Load<AgentStoreUserEquipUnlockables>("ScriptableObjects/AgentStoreUseEquipUnlockables");
        agentStoreUnlockableCategory = Resources.Load<AgentStoreUnlockableCategory>("ScriptableObjects/AgentStoreUnlockableCategories");
        agentStoreUnlockables = Resources.Load<AgentStoreUnlockables>("ScriptableObjects/AgentStoreUnlockables");
        // The children named RobotPattern, Icon and Visor must exist, otherwise Find returns null
        // and the GetComponent call on it throws.
        robotPatternImage = transform.Find("RobotPattern").GetComponent<Image>();
        iconImage = transform.Find("Icon").GetComponent<Image>();
        visorImage = transform.Find("Visor").GetComponent<Image>();

        //quality
        Singleton<QualityController>.Instance.Subscribe(this, this.gameObject);
        // The current value is read once here and is then kept up to date through QualityChanged.
        quality = Singleton<QualityController>.Instance.GetQuality();
    }

    public void OnEnable()  {
        SetupRobotUnlockables();
    }

    public void OnDisbale() {
        StopAllCoroutines();
    }

    public void SetupRobotUnlockables(){
        // Stopping first cancels a chain that is still running, so a texture requested at an old
        // quality is not applied after a reload.
        StopAllCoroutines();
        LoadPatternTextureFromServer();
        SetColorOnIconAndPattern();
    }
    
    public void LoadPatternTextureFromServer(){
        string _robotPatternUID=agentStoreUserEquipUnlockables.GetUserEquippedUnlockableUnlockableIdByCategoryUID("BOTPATTERN");
        Unlockable _robotPatternUnlockable=agentStoreUnlockables.GetUnlockableById(_robotPatternUID);
        string _url=string.Empty;
        // High and Medium share the medium quality URL and differ only later, in texture
        // filtering. Low uses the low quality URL, and any other level leaves the URL empty.
        switch(quality){
            case Quality.High:
            case Quality.Medium:
                _url=_robotPatternUnlockable.robot_mq_url;
                break;
            case Quality.Low:
                _url=_robotPatternUnlockable.robot_lq_url;
                break;
        }
        StartCoroutine(DownloadImage(_url,"Pattern"));
    }
    
    public void LoadIconTextureFromServer(){
        string _iconUID=agentStoreUserEquipUnlockables.GetUserEquippedUnlockableUnlockableIdByCategoryUID("ICON");
        Unlockable _iconUnlockable=agentStoreUnlockables.GetUnlockableById(_iconUID);
        string _url=string.Empty;
        switch(quality){
            case Quality.High:
            case Quality.Medium:
                _url=_iconUnlockable.icon_mq_url;
                break;
            case Quality.Low:
                _url=_iconUnlockable.icon_lq_url;
                break;
        }
        StartCoroutine(DownloadImage(_url,"Icon"));
    }

    public void LoadVisorTextureFromServer(){
        string _visorPatternUID=agentStoreUserEquipUnlockables.GetUserEquippedUnlockableUnlockableIdByCategoryUID("VISOR");
        Unlockable _visorUnlockable=agentStoreUnlockables.GetUnlockableById(_visorPatternUID);
        string _url=string.Empty;
        switch(quality){
            case Quality.High:
            case Quality.Medium:
                _url=_visorUnlockable.robot_mq_url;
                break;
            case Quality.Low:
                _url=_visorUnlockable.robot_lq_url;
                break;
        }
        StartCoroutine(DownloadImage(_url,"Visor"));
    }

    public void SetRobotPattern(Texture2D texture2d){
        Sprite sprite = Sprite.Create(texture2d, new Rect(0,0, texture2d.width, texture2d.height), new Vector2(0.5f,0.5f));
        robotPatternImage.sprite=sprite;
        // Setting the pattern starts the visor download, which continues the chain begun in
        // LoadPatternTextureFromServer.
        LoadVisorTextureFromServer();
    }

    public void SetRobotVisor(Texture2D texture2d){
        Sprite sprite = Sprite.Create(texture2d, new Rect(0,0, texture2d.width, texture2d.height), new Vector2(0.5f,0.5f));
        visorImage.sprite=sprite;
        // Setting the visor starts the icon download, the last link of the chain.
        LoadIconTextureFromServer();
    }

    public void SetUpIcon(Texture2D texture2d){
        Sprite sprite = Sprite.Create(texture2d, new Rect(0,0, texture2d.width, texture2d.height), new Vector2(0.5f,0.5f));
        iconImage.sprite=sprite;
    }

    public void SetColorOnIconAndPattern(){
        Color _color;
        // The stored primary color is hex without a leading '#', so the prefix is added before
        // parsing; for example "FF8800" is parsed as "#FF8800".
        ColorUtility.TryParseHtmlString("#"+agentStoreUserEquipUnlockables.GetPrimaryColor(), out _color);
        robotPatternImage.color = _color;
        iconImage.color = _color;
    }

    private IEnumerator DownloadImage(string url,string name){
        // Placeholder size only: LoadImageIntoTexture replaces both the contents and the size with
        // the downloaded image.
        Texture2D tex= new Texture2D(4, 4, TextureFormat.ARGB32, false);
        bool _fromCache=false;
        // CheckCache supplies the address to load and reports through _fromCache whether it came
        // from the cache. Only fresh downloads with no error are saved back, under the original
        // url.
        WWW www = new WWW(Singleton<CacheController>.Instance.CheckCache(url, ref _fromCache));
        yield return www;
        if(!_fromCache)
            if(string.IsNullOrEmpty(www.error)){
                Singleton<CacheController>.Instance.SaveInCache(url, www);
            }
        www.LoadImageIntoTexture(tex);
        // Higher quality gets smoother filtering: trilinear with anisotropy 8 for High, bilinear
        // with 4 for Medium, and point filtering for Low.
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
        // The name tag picks the setter that receives the texture; the pattern and visor setters
        // each start the next download in the chain.
        if( name.Equals("Pattern"))
            SetRobotPattern(tex);
        else if(name.Equals("Icon"))
            SetUpIcon(tex);
        else if(name.Equals("Visor"))
            SetRobotVisor(tex);
    }
    
    /// <summary>
    /// Called through the QualityController subscription. An unchanged level is ignored; otherwise
    /// everything is reloaded with the new level's URLs and filtering.
    /// </summary>
    public void QualityChanged(Quality quality) {
        if (this.quality == quality) return;
        this.quality = quality;
        SetupRobotUnlockables();
    }
}
