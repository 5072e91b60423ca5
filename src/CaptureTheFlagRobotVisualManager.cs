/*
 * Dresses a robot avatar in the pattern, visor and icon its controlling player has chosen,
 * downloaded through a cache, and tints the pattern and icon with the team color.
 * SetControllingPlayer caches the child renderers, subscribes to quality changes, loads the store
 * data and starts a chain. The pattern handler starts the visor download, and the visor handler
 * starts the icon download, so the three parts load in that order. Each part's URL depends on the
 * current quality level and on the unlockable whose id sits in the player's custom properties. A
 * quality change stops pending downloads and restarts the chain from the pattern.
 */
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;

public class CaptureTheFlagRobotVisualManager : MonoBehaviour, IQualitySubscriber {

    private SpriteRenderer iconRenderer;
    private SpriteRenderer visorRenderer;
    private SpriteRenderer patternRenderer;
    private SpriteRenderer robotBase;

    private AgentStoreUserEquipUnlockables agentStoreUserEquipUnlockables;
    private AgentStoreUnlockableCategory agentStoreUnlockableCategory;
    private AgentStoreUnlockables agentStoreUnlockables;
    private Quality quality;
    private PhotonPlayer controllingPlayer;
    private bool readyForGame;

    /// <summary>
    /// The pattern scale is defaultSize divided by the texture size, times defaultScale, so any
    /// resolution draws at one size; for example, a 256x368 texture gets 0.5×2.4 = 1.2 on each
    /// axis.
    /// </summary>
    private Vector2 defaultPatternSize = new Vector2(128, 184);
    private Vector2 defaultPatternScale = new Vector2(2.4f, 2.4f);

    private Vector2 defaultIconSize = new Vector2(333f, 333f);
    /// <summary>
    /// The negative x mirrors the icon; a 666-pixel-wide icon gets an x scale of 0.5×-0.36784 =
    /// -0.18392.
    /// </summary>
    private Vector2 defaultIconScale = new Vector2(-.36784f, .36784f);

    public void SetControllingPlayer(PhotonPlayer player) {
        controllingPlayer = player;
        patternRenderer = transform.Find("RobotPlayer").transform.Find("pattern").GetComponent<SpriteRenderer>();
        visorRenderer = transform.Find("RobotPlayer").transform.Find("Visor").GetComponent<SpriteRenderer>();
        iconRenderer = transform.Find("RobotPlayer").transform.Find("Icon").GetComponent<SpriteRenderer>();
        robotBase = transform.Find("RobotPlayer").transform.Find("RobotBase").GetComponent<SpriteRenderer>();

        Singleton<QualityController>.Instance.Subscribe(this, gameObject);
        quality = Singleton<QualityController>.Instance.GetQuality();

        agentStoreUserEquipUnlockables = Resources.Load<AgentStoreUserEquipUnlockables>("ScriptableObjects/AgentStoreUseEquipUnlockables");
        agentStoreUnlockableCategory = Resources.Load<AgentStoreUnlockableCategory>("ScriptableObjects/AgentStoreUnlockableCategories");
        agentStoreUnlockables = Resources.Load<AgentStoreUnlockables>("ScriptableObjects/AgentStoreUnlockables");
        readyForGame = true;

        LoadPatternTextureFromServer();
        SetColorOnIconAndPattern();

        // Disabling the component does not stop coroutines already started, so the downloads still
        // complete.
        enabled = false;
    }

    public void LoadPatternTextureFromServer() {

        if (!readyForGame) {
            return;
        }

        string id = controllingPlayer.CustomProperties["BotPatternId"].ToString();
        Unlockable _unlockable = agentStoreUnlockables.GetUnlockableById(id);
        string textureUrl = string.Empty;

        // High and Medium both use the medium-quality URL and only Low differs; for any other
        // value the URL stays empty.
        switch (Singleton<QualityController>.Instance.GetQuality()) {
            case Quality.High:
                textureUrl = _unlockable.robot_mq_url;
                break;
            case Quality.Medium:
                textureUrl = _unlockable.robot_mq_url;
                break;
            case Quality.Low:
                textureUrl = _unlockable.robot_lq_url;
                break;
        }

        if (gameObject.activeInHierarchy) {
            StartCoroutine(DownloadImage(textureUrl, "Pattern"));
        }
    }

    public void LoadIconTextureFromServer() {

        if (!readyForGame) {
            return;
        }

        string id = controllingPlayer.CustomProperties["IconId"].ToString();
        Unlockable _unlockable = agentStoreUnlockables.GetUnlockableById(id);
        string textureUrl = string.Empty;

        switch (Singleton<QualityController>.Instance.GetQuality()) {
            case Quality.High:
                textureUrl = _unlockable.icon_mq_url;
                break;
            case Quality.Medium:
                textureUrl = _unlockable.icon_mq_url;
                break;
            case Quality.Low:
                textureUrl = _unlockable.icon_lq_url;
                break;
        }

        if (gameObject.activeInHierarchy) {
            StartCoroutine(DownloadImage(textureUrl, "Icon"));
        }
    }

    public void LoadVisorTextureFromServer() {

        if (!readyForGame) {
            return;
        }

        // The visor reads the robot_ URLs of its own unlockable, not the icon ones.
        string id = controllingPlayer.CustomProperties["VisorId"].ToString();
        Unlockable _unlockable = agentStoreUnlockables.GetUnlockableById(id);
        string textureUrl = string.Empty;

        switch (Singleton<QualityController>.Instance.GetQuality()) {
            case Quality.High:
                textureUrl = _unlockable.robot_mq_url;
                break;
            case Quality.Medium:
                textureUrl = _unlockable.robot_mq_url;
                break;
            case Quality.Low:
                textureUrl = _unlockable.robot_lq_url;
                break;
        }

        if (gameObject.activeInHierarchy) {
            StartCoroutine(DownloadImage(textureUrl, "Visor"));
        }
    }

    public void SetRobotPattern(Texture2D texture2d) {

        if (!readyForGame) {
            return;
        }

        Sprite sprite = Sprite.Create(texture2d, new Rect(0, 0, texture2d.width, texture2d.height), new Vector2(0.5f, 0.5f));
        patternRenderer.sprite = sprite;
        // Vector2 multiplication is per component, and z becomes 0 when the result is assigned to
        // localScale.
        patternRenderer.gameObject.transform.localScale = (new Vector2(defaultPatternSize.x / texture2d.width, defaultPatternSize.y / texture2d.height) * defaultPatternScale);
        // Second link in the load chain; the visor handler then loads the icon.
        LoadVisorTextureFromServer();
    }

    public void SetRobotVisor(Texture2D texture2d) {

        if (!readyForGame) {
            return;
        }

        Sprite sprite = Sprite.Create(texture2d, new Rect(0, 0, texture2d.width, texture2d.height), new Vector2(0.5f, 0.5f));
        visorRenderer.sprite = sprite;
        LoadIconTextureFromServer();
    }

    public void SetUpIcon(Texture2D texture2d) {

        if (!readyForGame) {
            return;
        }

        Sprite sprite = Sprite.Create(texture2d, new Rect(0, 0, texture2d.width, texture2d.height), new Vector2(0.5f, 0.5f));
        iconRenderer.sprite = sprite;
        iconRenderer.gameObject.transform.localScale = (new Vector2(defaultIconSize.x / texture2d.width, defaultIconSize.y / texture2d.height) * defaultIconScale);
    }

    public void SetColorOnIconAndPattern() {

        if(!readyForGame) {
            return;
        }

        Color color = CTFMultiplayerData.Instance.GetMyTeamColor(controllingPlayer);
        patternRenderer.color = color;
        iconRenderer.color = color;
    }

    System.Collections.IEnumerator DownloadImage(string url, string name) {

        if(readyForGame) {
            // The placeholder 4x4 size is replaced when the downloaded image is loaded into the
            // texture.
            Texture2D tex = new Texture2D(4, 4, TextureFormat.DXT1, false);
            bool fromCache = false;
            // The cache controller returns the location to load and reports through fromCache
            // whether that was a cached copy; only fresh downloads with no error are saved back.
            WWW www = new WWW(Singleton<CacheController>.Instance.CheckCache(url, ref fromCache));
            yield return www;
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
            }

            // The name picks the handler that continues the chain; an unknown name loads the
            // texture but applies it nowhere.
            if (name.Equals("Pattern")) {
                SetRobotPattern(tex);
            } else if (name.Equals("Icon")) {
                SetUpIcon(tex);
            } else if (name.Equals("Visor")) {
                SetRobotVisor(tex);
            }
        }
    }

    public void QualityChanged(Quality quality) {

        if(!readyForGame) {
            return;
        }

        // Repeating the current level does nothing, so a redundant notice does not restart
        // downloads.
        if(this.quality == quality) {
            return;
        }
        
        this.quality = quality;
        if(gameObject.activeInHierarchy) {
            // Stops any part of the chain still pending, so an older-quality texture cannot arrive
            // after the new ones; the tint set earlier on the renderers remains.
            StopAllCoroutines();
        }
        LoadPatternTextureFromServer();
    }
}
