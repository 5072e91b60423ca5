/*
 * Shows the student's visor image when the visor event is raised, choosing the avatar URL for the
 * current quality and the student's is_girl flag. It downloads through the cache, builds a sprite
 * and keeps the latest sprite and texture. Each new sprite replaces the one before, which is then
 * destroyed, and the last pair is destroyed with the component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DashboardAgentVisorEventListener : DashboardAgentStoreEventListenerBase {

    private Image image;
    /// <summary>
    /// Holds the texture behind the sprite now shown, so it can be freed when a new one arrives or
    /// on destroy.
    /// </summary>
    private Texture2D visorTexture;
    private Sprite visorSprite;

    public void Awake() {
        image = GetComponent<Image>();
        dashBoardAgentStoreEvent = Resources.Load<DashboardAgentStoreEventDispatcher>("ScriptableObjects/DashboardAgentVisorEvent");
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

    void OnDestroy() {
        // Frees the last visor sprite and texture, which this component created itself.
        if (visorSprite != null) Destroy(visorSprite);
        if (visorTexture != null) Destroy(visorTexture);
    }

    public override void EventRaised(Unlockable unlockable) {
        // Cancels an earlier download so an older visor can't replace the newer selection.
        StopAllCoroutines();

        string url = string.Empty;
        if (Singleton<QualityController>.Instance.GetQuality() == Quality.High) {
            // High and Medium use the mq avatar URLs and Low the lq ones; the female variant is
            // used when is_girl is set.
            url = (!Singleton<Data>.Instance.currentStudent.is_girl) ? unlockable.avatar_mq_url : unlockable.avatar_female_mq_url;
        } else if (Singleton<QualityController>.Instance.GetQuality() == Quality.Medium) {
            url = (!Singleton<Data>.Instance.currentStudent.is_girl) ? unlockable.avatar_mq_url : unlockable.avatar_female_mq_url;
        } else if (Singleton<QualityController>.Instance.GetQuality() == Quality.Low) {
            url = (!Singleton<Data>.Instance.currentStudent.is_girl) ? unlockable.avatar_lq_url : unlockable.avatar_female_lq_url;
        }

        StartCoroutine(downloadImage(url));
    }

    IEnumerator downloadImage(string url) {
        bool fromCache = false;
        WWW www = new WWW(Singleton<CacheController>.Instance.CheckCache(url, ref fromCache));
        yield return www;
        // The texture is created only after the download finishes, so a cancelled download
        // allocates none.
        Texture2D tex = new Texture2D(4, 4, TextureFormat.DXT1, false);

        // Only an error-free download that did not come from the cache is saved.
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

        // Covers the whole texture with a centred pivot.
        Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        image.sprite = sprite;
        // The Image already shows the new sprite, so the previous pair can be destroyed safely
        // before the new one is stored.
        if (visorSprite != null) Destroy(visorSprite);
        if (visorTexture != null) Destroy(visorTexture);
        visorSprite = sprite;
        visorTexture = tex;
    }
}
