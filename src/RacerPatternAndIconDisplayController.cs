/*
 * Gives the ship the player's equipped pattern and icon. Start tints both renderers with the
 * primary color, then picks the pattern URL for the current quality and downloads it through the
 * cache. SetUpPattern starts the icon load, so the icon always loads after the pattern. A quality
 * change that differs from the stored quality starts the chain again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class RacerPatternAndIconDisplayController : MonoBehaviour, IQualitySubscriber {

    SpriteRenderer patternRender;
    SpriteRenderer iconRender;
    AgentStoreUserEquipUnlockables agentStoreUserEquipUnlockables;

    /// <summary>
    /// Target sizes: each texture is scaled so its pixels fill these dimensions whatever its
    /// download resolution, and the result is then multiplied by the matching default scale.
    /// </summary>
    Vector2 defaultPatternSize = new Vector2(145, 195);
    Vector2 defaultPatternScale = new Vector2(2.85f, 2.85f);
    Vector2 defaultIconSize = new Vector2(333, 333);
    /// <summary>
    /// The negative x flips the icon horizontally.
    /// </summary>
    Vector2 defaultIconScale = new Vector2(-0.6f, 0.6f);
    Quality quality;

    void Awake () {
        patternRender = transform.Find("Pattern").GetComponent<SpriteRenderer>();
        iconRender = transform.Find("Icon").GetComponent<SpriteRenderer>();
        agentStoreUserEquipUnlockables = Resources.Load<AgentStoreUserEquipUnlockables>("ScriptableObjects/AgentStoreUseEquipUnlockables");
        QualityController.Instance.Subscribe(this, gameObject);
        quality = QualityController.Instance.GetQuality();
    }

    private void Start()
    {
        SetColorOnIconAndPattern();
        LoadPatternTextureFromServer();
    }

    /// <summary>
    /// High and Medium both use the mq URL. Any other quality leaves the URL empty, which skips the
    /// pattern download and, because the icon is loaded from SetUpPattern, the icon too.
    /// </summary>
    public void LoadPatternTextureFromServer() {
        string unlockableId = agentStoreUserEquipUnlockables.GetUserEquippedUnlockableUnlockableIdByCategoryUID("SHIPPATTERN");
        AgentStoreUnlockables agentStoreUnlockables = Resources.Load<AgentStoreUnlockables>("ScriptableObjects/AgentStoreUnlockables");
        Unlockable unlockable = agentStoreUnlockables.GetUnlockableById(unlockableId);

        string url = string.Empty;
        if (quality == Quality.High)
        {
            url = unlockable.spaceship_mq_url;
        }
        else if (quality == Quality.Low)
        {
            url = unlockable.spaceship_lq_url;
        }
        else if (quality == Quality.Medium)
        {
            url = unlockable.spaceship_mq_url;
        }
        

        if (url.Length > 0)
        {
            StartCoroutine(DownloadImage(url, false));
        }
           
        

    }

    public void SetUpPattern(Texture2D texture2d) {
        Sprite newSprite = Sprite.Create(texture2d, new Rect(0, 0, texture2d.width, texture2d.height), new Vector2(0.5f, 0.5f));
        patternRender.sprite = newSprite;

        // Component-wise scaling; for example, a 290×390 texture gives (145/290, 195/390) × 2.85 =
        // (1.425, 1.425).
        patternRender.gameObject.transform.localScale = new Vector2(defaultPatternSize.x / texture2d.width, defaultPatternSize.y / texture2d.height) * defaultPatternScale;
        LoadIconFromServer();
    }

    public void LoadIconFromServer()
    {
        string unlockableId = agentStoreUserEquipUnlockables.GetUserEquippedUnlockableUnlockableIdByCategoryUID("ICON");
        AgentStoreUnlockables agentStoreUnlockables = Resources.Load<AgentStoreUnlockables>("ScriptableObjects/AgentStoreUnlockables");
        Unlockable unlockable = agentStoreUnlockables.GetUnlockableById(unlockableId);
        string url = string.Empty;
        if (quality == Quality.High)
        {
            url = unlockable.icon_mq_url;
        }
        else if (quality == Quality.Low)
        {
            url = unlockable.icon_lq_url;
        }
        else if (quality == Quality.Medium)
        {
            url = unlockable.icon_mq_url;
        }

        if (url.Length > 0)
        {
            StartCoroutine(DownloadImage(url, true));
        }
    }

    public void SetUpIcon(Texture2D texture2d)
    {
        Sprite newSprite = Sprite.Create(texture2d, new Rect(0, 0, texture2d.width, texture2d.height), new Vector2(0.5f, 0.5f));
        iconRender.sprite = newSprite;

        // For example, a 666×666 icon gives (0.5, 0.5) × (−0.6, 0.6) = (−0.3, 0.3).
        iconRender.gameObject.transform.localScale = new Vector2(defaultIconSize.x / texture2d.width, defaultIconSize.y / texture2d.height) * defaultIconScale;
        Debug.Log("ICON DONe: ");
    }

    public void SetColorOnIconAndPattern()
    {
        Color textColor;
        // The stored primary color is a hex string without the leading '#', so one is added before
        // parsing.
        ColorUtility.TryParseHtmlString("#" + agentStoreUserEquipUnlockables.GetPrimaryColor(), out textColor);
        patternRender.color = textColor;
        iconRender.color = textColor;
    }

    /// <summary>
    /// CheckCache returns the address to load and reports through fromCache whether it came from
    /// the cache; only a fresh download with no error is saved. The 4×4 texture is replaced when
    /// the image is loaded into it.
    /// </summary>
    IEnumerator DownloadImage(string url, bool isIcon) {
        Texture2D tex = new Texture2D(4, 4, TextureFormat.DXT1, false);
        var fromCache = false;
        WWW www = new WWW(CacheController.Instance.CheckCache(url, ref fromCache));
        yield return www;

        // Checks to see if the object was there from the cache , or if it had to download it again
        if (!fromCache && string.IsNullOrEmpty(www.error))
        {
            CacheController.Instance.SaveInCache(url, www);
        }

        www.LoadImageIntoTexture(tex);
        // The filter settings follow the controller's quality at the moment the download finishes,
        // not the stored field.
        switch (QualityController.Instance.GetQuality())
        {
            case (Quality.High):
                tex.filterMode = FilterMode.Trilinear;
                tex.anisoLevel = 8;
                break;
            case (Quality.Medium):
                tex.filterMode = FilterMode.Bilinear;
                tex.anisoLevel = 4;
                break;
            case (Quality.Low):
                tex.filterMode = FilterMode.Point;
                break;
        }

        if (isIcon)
        {
            SetUpIcon(tex);
        }
        else
        {
            SetUpPattern(tex);
        }
    }

    /// <summary>
    /// A repeated quality value is ignored; a new one restarts the pattern load, which then reloads
    /// the icon.
    /// </summary>
    public void QualityChanged(Quality quality)
    {
        Debug.Log("QUALITY CHANGED");
        if (this.quality == quality)
        {
            return;
        }
        this.quality = quality;
        LoadPatternTextureFromServer();
    }
}
