/*
 * Shows the selected unlockable's icon on this object's Image when the icon event is raised. It
 * picks a URL by quality level and loads it through the cache controller, saving fresh downloads.
 * It then applies quality-based filtering and wraps the texture in a sprite. It listens only while
 * enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

public class DashboardAgentIconEventListener : DashboardAgentStoreEventListenerBase {

    private Image image;

    public void Awake() {
        image = GetComponent<Image>();
        // OnEnable and OnDisable use this dispatcher, so it has to load here first.
        dashBoardAgentStoreEvent = Resources.Load<DashboardAgentStoreEventDispatcher>("ScriptableObjects/DashboardAgentIconEvent");
    }

    public void OnEnable() {
        dashBoardAgentStoreEvent.RegisterListener(this);
    }

    public void OnDisable() {
        dashBoardAgentStoreEvent.UnRegisterListener(this);
    }

    void OnApplicationQuit() {
        dashBoardAgentStoreEvent.UnRegisterListener(this);
    }

    public override void EventRaised(Unlockable unlockable) {
        // Cancels an earlier download so a slow older request can't replace the newer icon.
        StopAllCoroutines();

        string url = string.Empty;
        // High and Medium both use the mq URL; if the quality matches none of the three, the URL
        // stays empty.
        if (Singleton<QualityController>.Instance.GetQuality() == Quality.High) {
            url = unlockable.icon_2_mq_url;
        } else if (Singleton<QualityController>.Instance.GetQuality() == Quality.Medium) {
            url = unlockable.icon_2_mq_url;
        } else if (Singleton<QualityController>.Instance.GetQuality() == Quality.Low) {
            url = unlockable.icon_2_lq_url;
        }

        StartCoroutine(downloadImage(url));
    }

    IEnumerator downloadImage(string url) {
        Texture2D tex = new Texture2D(4, 4, TextureFormat.DXT1, false);
        bool fromCache = false;
        // CheckCache returns the address to load and sets fromCache when it points at a cached
        // copy.
        WWW www = new WWW(Singleton<CacheController>.Instance.CheckCache(url, ref fromCache));
        yield return www;

        // Saves only network downloads that finished without error.
        if (!fromCache && string.IsNullOrEmpty(www.error)) {
            Singleton<CacheController>.Instance.SaveInCache(url, www);
        }

        www.LoadImageIntoTexture(tex);

        switch (Singleton<QualityController>.Instance.GetQuality()) {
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
            default:
                break;
        }

        // The sprite covers the whole texture with a centred pivot.
        Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        image.sprite = sprite;
    }
}
