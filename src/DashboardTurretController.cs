/*
 * Shows the player's equipped turret pattern on a dashboard, tinted with the primary color. On
 * enable, and whenever the shared quality setting changes, it cancels any running download,
 * fetches the pattern at the matching quality through the cache controller, and applies the color.
 * The finished texture becomes a sprite on the TurretPattern child image.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DashboardTurretController : MonoBehaviour,IQualitySubscriber{
    private AgentStoreUserEquipUnlockables agentStoreUserEquipUnlockables;
    private AgentStoreUnlockables agentStoreUnlockables;
    private Image pattern;
    private Quality quality;
    
    private void Awake () {
          agentStoreUserEquipUnlockables = Resources.Load<AgentStoreUserEquipUnlockables>("ScriptableObjects/AgentStoreUseEquipUnlockables");
          agentStoreUnlockables = Resources.Load<AgentStoreUnlockables>("ScriptableObjects/AgentStoreUnlockables");
          // Requires a child named TurretPattern; without it Find returns null and GetComponent
          // throws.
          pattern = transform.Find("TurretPattern").GetComponent<Image>();
          //quality
          Singleton<QualityController>.Instance.Subscribe(this, this.gameObject);
          quality = Singleton<QualityController>.Instance.GetQuality();
	}

    public void OnEnable()  {
        SetupTurrentUnlockables();
    }

    public void OnDisbale() {
        StopAllCoroutines();
    }

    public void SetupTurrentUnlockables()
    {
        // Cancels an in-flight download so that a texture of the previous quality cannot overwrite
        // the new one.
        StopAllCoroutines();
        LoadPatternTextureFromServer();
        SetUpPrimaryColor();
    }

    public void SetPattern(Texture2D texture2d) {
        Sprite sprite = Sprite.Create(texture2d, new Rect(0,0, texture2d.width, texture2d.height), new Vector2(0.5f,0.5f));
        pattern.sprite=sprite;
    }

    public void LoadPatternTextureFromServer()  {
        string _UID=agentStoreUserEquipUnlockables.GetUserEquippedUnlockableUnlockableIdByCategoryUID("TURRETPATTERN");
        Unlockable _temp=agentStoreUnlockables.GetUnlockableById(_UID);
        string _url=string.Empty;
        // High and Medium share the medium quality URL and Low uses the low quality one; any other
        // level leaves the URL empty.
        switch(quality){
            case Quality.High:
            case Quality.Medium:
                _url=_temp.turret_mq_url;
                break;
            case Quality.Low:
                _url=_temp.turret_lq_url;
                break;
        }
        StartCoroutine(DownloadImage(_url));
    }

    private IEnumerator DownloadImage(string url)  {
        // LoadImageIntoTexture resizes this placeholder to the downloaded image.
        Texture2D tex= new Texture2D(4, 4, TextureFormat.ARGB32, false);
        bool _fromCache=false;
        // Only fresh, error-free downloads are written back to the cache, under the original url;
        // cache hits are not.
        WWW www = new WWW(Singleton<CacheController>.Instance.CheckCache(url, ref _fromCache));
        yield return www;
        if(!_fromCache)
            if(string.IsNullOrEmpty(www.error)){
                Singleton<CacheController>.Instance.SaveInCache(url, www);
            }
        www.LoadImageIntoTexture(tex);
        // Filtering by quality: trilinear with anisotropy 8 for High, bilinear with 4 for Medium,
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
        SetPattern(tex);
    }

    public void SetUpPrimaryColor(){
        Color _color;
        // The '#' is added because the stored color is hex without it.
        ColorUtility.TryParseHtmlString("#"+agentStoreUserEquipUnlockables.GetPrimaryColor(), out _color);
        pattern.color = _color;
    }
    
    public void QualityChanged(Quality quality) {
        // An unchanged level is ignored; otherwise the pattern and color are reloaded.
        if (this.quality == quality) return;
        this.quality = quality;
        SetupTurrentUnlockables();
    }
}
