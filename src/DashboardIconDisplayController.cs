/*
 * Shows the player's equipped icon. It looks up the unlockable equipped under the ICON category,
 * downloads its image from a URL picked by the current quality level, and tints it with the
 * player's primary colour. Downloads run as coroutines started from OnEnable and QualityChanged.
 * They go through CacheController, which stores a fresh download when it succeeds. The same
 * quality value sets the texture's filtering before the texture becomes the Image's sprite.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DashboardIconDisplayController : MonoBehaviour , IQualitySubscriber
{
    private AgentStoreUserEquipUnlockables agentStoreUserEquipUnlockables;
    private AgentStoreUnlockables agentStoreUnlockables;

    private Image iconImage;

    private Quality quality;

    /// <summary>
    /// Awake runs before OnEnable, so the first download already uses the subscribed quality.
    /// </summary>
    public void Awake()
    {
        agentStoreUserEquipUnlockables = Resources.Load<AgentStoreUserEquipUnlockables>("ScriptableObjects/AgentStoreUseEquipUnlockables");
        agentStoreUnlockables = Resources.Load<AgentStoreUnlockables>("ScriptableObjects/AgentStoreUnlockables");
        iconImage = GetComponent<Image>();
        Singleton<QualityController>.Instance.Subscribe(this, gameObject);
        quality = Singleton<QualityController>.Instance.GetQuality();
    }

    public void OnEnable()
    {
        // Stops any download still running from an earlier enable, so it cannot replace the new
        // icon.
        StopAllCoroutines();
        LoadIconFromServer();

        SetColorOnIcon();
    }

    public void OnDisbale()
    {
        StopAllCoroutines();
    }

   
    public void LoadIconFromServer()
    {
        string unlockableId = agentStoreUserEquipUnlockables.GetUserEquippedUnlockableUnlockableIdByCategoryUID("ICON");
        Unlockable unlockable = agentStoreUnlockables.GetUnlockableById(unlockableId);
        string imageURL = string.Empty;
        // High and Medium both use the mq URL and Low uses the lq one. Any other value leaves the
        // URL empty.
        switch (quality)
        {
            case Quality.High:
                imageURL = unlockable.icon_2_mq_url;
                break;
            case Quality.Medium:
                imageURL = unlockable.icon_2_mq_url;
                break;
            case Quality.Low:
                imageURL = unlockable.icon_2_lq_url;
                break;
            default:
                break;

        }
        StartCoroutine(DownloadImage(imageURL));
    }

    public void SetUpIcon(Texture2D texture2d)
    {
        Sprite icon = Sprite.Create(texture2d, new Rect(0.0f, 0.0f, texture2d.width, texture2d.height), new Vector2(0.5f, 0.5f));
        iconImage.sprite = icon;
    }

    public void SetColorOnIcon()
    {
        Color color;
        ColorUtility.TryParseHtmlString("#" + agentStoreUserEquipUnlockables.GetPrimaryColor(), out color);
        GetComponent<Image>().color = color;
    }

    IEnumerator DownloadImage(string url)
    {
        // A small placeholder texture; LoadImageIntoTexture resizes it to the downloaded image.
        Texture2D tex = new Texture2D(4, 4, TextureFormat.DXT1, false);

        bool fromCache = false;
        // CheckCache returns the address to load and sets fromCache when the cache supplies it.
        WWW www = new WWW(Singleton<CacheController>.Instance.CheckCache(url, ref fromCache));
        yield return www;

        if (!fromCache)
        {
            if (string.IsNullOrEmpty(www.error))
            {
                Singleton<CacheController>.Instance.SaveInCache(url, www);
            }
        }

        // On a download error the coroutine ends and the previous sprite stays.
        if (!string.IsNullOrEmpty(www.error))
            yield break;

        www.LoadImageIntoTexture(tex);
        switch(quality)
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
            default:
                break;

        }
        SetUpIcon(tex);
    }

    public void QualityChanged(Quality quality)
    {
        // Skips the reload when the quality has not changed.
        if (this.quality == quality)
            return;

        this.quality = quality;
        LoadIconFromServer();
    }

}
