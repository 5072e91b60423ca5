/*
 * Shows the student's avatar or astronaut pattern image when the pattern event is raised. isAvatar
 * picks the URL family, and the student's is_girl flag picks the male or female variant at the
 * current quality. Download, caching, filtering and sprite creation follow the same steps as the
 * other image listeners. It listens only while enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;

public class DashboardAgentPatternEventListener : DashboardAgentStoreEventListenerBase {

    private Image image;
    /// <summary>
    /// True selects the avatar URLs; false selects the astronaut URLs.
    /// </summary>
    public bool isAvatar = false;

    public void Awake() {
        image = GetComponent<Image>();
        dashBoardAgentStoreEvent = Resources.Load<DashboardAgentStoreEventDispatcher>("ScriptableObjects/DashboardAgentPatternEvent");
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
        // Stops an earlier download so an older image can't overwrite the newer choice.
        StopAllCoroutines();

        string url = string.Empty;
        if (isAvatar) {
            if (Singleton<QualityController>.Instance.GetQuality() == Quality.High) {
                // High uses the mq URLs, the same as Medium; a female student gets the female
                // variant.
                url = (!Singleton<Data>.Instance.currentStudent.is_girl) ? unlockable.avatar_mq_url : unlockable.avatar_female_mq_url;
            } else if (Singleton<QualityController>.Instance.GetQuality() == Quality.Medium) {
                url = (!Singleton<Data>.Instance.currentStudent.is_girl) ? unlockable.avatar_mq_url : unlockable.avatar_female_mq_url;
            } else if (Singleton<QualityController>.Instance.GetQuality() == Quality.Low) {
                url = (!Singleton<Data>.Instance.currentStudent.is_girl) ? unlockable.avatar_lq_url : unlockable.avatar_female_lq_url;
            }
        } else {
            // Astronaut branch: the same quality mapping as the avatar branch, with the astronaut
            // URL set.
            if (Singleton<QualityController>.Instance.GetQuality() == Quality.High) {
                url = (!Singleton<Data>.Instance.currentStudent.is_girl) ? unlockable.astronaut_mq_url : unlockable.astronaut_female_mq_url;
            } else if (Singleton<QualityController>.Instance.GetQuality() == Quality.Medium) {
                url = (!Singleton<Data>.Instance.currentStudent.is_girl) ? unlockable.astronaut_mq_url : unlockable.astronaut_female_mq_url;
            } else if (Singleton<QualityController>.Instance.GetQuality() == Quality.Low) {
                // Low quality uses the lq URLs; any other quality leaves the URL empty.
                url = (!Singleton<Data>.Instance.currentStudent.is_girl) ? unlockable.astronaut_lq_url : unlockable.astronaut_female_lq_url;
            }
        }

        StartCoroutine(downloadImage(url));
    }

    IEnumerator downloadImage(string url) {
        Texture2D tex = new Texture2D(4, 4, TextureFormat.DXT1, false);
        bool fromCache = false;
        // The cache controller may redirect the load to a cached copy and reports this through
        // fromCache.
        WWW www = new WWW(Singleton<CacheController>.Instance.CheckCache(url, ref fromCache));
        yield return www;

        // Only an error-free network download is written to the cache.
        if (!fromCache && string.IsNullOrEmpty(www.error)) {
            Singleton<CacheController>.Instance.SaveInCache(url, www);
        }

        www.LoadImageIntoTexture(tex);

        // Higher quality gets smoother filtering and more anisotropy; Low uses point sampling.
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

        Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        image.sprite = sprite;
    }
}
