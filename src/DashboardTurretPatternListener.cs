/*
 * Shows a turret pattern preview whenever the turret pattern event fires. While enabled, the
 * component stays registered with the event asset loaded in Awake. Each event selects an image
 * address for the current quality level. A coroutine then loads that image through the cache
 * controller, applies quality-based texture filtering, and sets the result as the sprite of the
 * attached Image.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DashboardTurretPatternListener : DashboardAgentStoreEventListenerBase
{
    private Image image;

    public void Awake()
    {
        image = GetComponent<Image>();
        dashBoardAgentStoreEvent = Resources.Load<DashboardAgentStoreEventDispatcher>(
            "ScriptableObjects/DashboardTurretPatternEvent");
    }

    public void OnEnable()
    {
        // Because registration tracks enable state, hidden previews receive no events.
        dashBoardAgentStoreEvent.RegisterListener(this);
    }

    public void OnDisable()
    {
        dashBoardAgentStoreEvent.UnRegisterListener(this);
    }

    void OnApplicationQuit()
    {
        dashBoardAgentStoreEvent.UnRegisterListener(this);
    }

    public override void EventRaised(Unlockable unlockable)
    {
        // Only one download runs at a time. A newer event cancels the older one so it cannot
        // replace the newer sprite.
        StopAllCoroutines();

        string url = string.Empty;

        // Quality.High and Medium both read turret_mq_url, and Low reads turret_lq_url. Any other
        // value leaves the address empty.
        if (Singleton<QualityController>.Instance.GetQuality() == Quality.High)
        {
            url = unlockable.turret_mq_url;
        }
        else if (Singleton<QualityController>.Instance.GetQuality() == Quality.Medium)
        {
            url = unlockable.turret_mq_url;
        }
        else if (Singleton<QualityController>.Instance.GetQuality() == Quality.Low)
        {
            url = unlockable.turret_lq_url;
        }

        StartCoroutine(downloadImage(url));
    }

    IEnumerator downloadImage(string url)
    {
        Texture2D tex;
        // This texture starts at 4x4 DXT1 and is resized by LoadImageIntoTexture. The DXT1 start
        // also makes the loaded image DXT-compressed.
        tex = new Texture2D(4, 4, TextureFormat.DXT1, false);

        bool fromCache = false;

        // CheckCache supplies the address to load and reports through fromCache whether it is
        // cached. Only new, successful downloads are stored.
        WWW www = new WWW(Singleton<CacheController>.Instance.CheckCache(url, ref fromCache));
        yield return www;

        if (!fromCache && string.IsNullOrEmpty(www.error))
        {
            Singleton<CacheController>.Instance.SaveInCache(url, www);
        }

        www.LoadImageIntoTexture(tex);

        // High gives trilinear filtering with anisotropic level 8, Medium gives bilinear with
        // level 4, and Low gives point filtering.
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


        // The whole texture becomes the sprite, pivoted at its centre.
        Sprite sprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        image.sprite = sprite;
    }
}
