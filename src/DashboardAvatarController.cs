/*
 * Shows the signed-in student's avatar on the dashboard at a 150 by 150 base size, placing the
 * visor according to gender. It displays as soon as Awake runs and reloads when the quality
 * setting changes. When setColorToTeamColor is set, every primary color request is replaced by the
 * local player's team color from CTFMultiplayerData. The icon comes from the icon_2 URLs.
 */
using UnityEngine;
using UnityEngine.UI.ProceduralImage;
public class DashboardAvatarController : AvatarControllerBase, IQualitySubscriber
{

    /// <summary>
    /// When true, both SetUpPrimaryColor overloads use the team color of PhotonNetwork.player
    /// instead of their argument.
    /// </summary>
    public bool setColorToTeamColor;
    public override void Awake()
    {
        base.Awake();
        Singleton<QualityController>.Instance.Subscribe(this, gameObject);
        DisplayLocalAvatar();
    }

    /// <summary>
    /// Resets to placeholders and applies the gender layout before the base starts the downloads.
    /// </summary>
    public override void DisplayLocalAvatar()
    {
        ResetAvatarVisuals();
        SetupAvatarBaseSetting();
        base.DisplayLocalAvatar();
    }

    /// <summary>
    /// Reads the gender from the current student rather than from isGirl, then sets the base sprite
    /// and the visor rect; the base rect is the same for both genders.
    /// </summary>
    public override void SetupAvatarBaseSetting()
    {
        if (Singleton<Data>.Instance.currentStudent.is_girl==true)
        {
            avatarBase.sprite = femaleAvatarSprite;
            visorRectTransform.anchoredPosition = new Vector2(0.5f, 0.5f);
            visorRectTransform.localPosition = new Vector3(-4.16f, 21.54f, 0f);
            visorRectTransform.sizeDelta = new Vector2(94.33f, 77.15f);
        }
        else
        {
            avatarBase.sprite = maleAvatarSprite;
            visorRectTransform.anchoredPosition = new Vector2(0.5f, 0.5f);
            visorRectTransform.localPosition = new Vector3(-4.05f, 21.11f, 0f);
            visorRectTransform.sizeDelta = new Vector2(94.81f, 78.8f);
        }
        avatarBaseRectTransform.anchoredPosition = new Vector2(0.5f, 0.5f);
        avatarBaseRectTransform.localPosition = new Vector2(0f,0f);
        avatarBaseRectTransform.sizeDelta = new Vector2(150f, 150f);

    }

    /// <summary>
    /// Same rule as the base method, but with the icon_2 URLs: mq for High and Medium, lq for Low.
    /// </summary>
    public override void LoadIconTextureFromServer(string unlockableId)
    {
        Unlockable unlockable = agentStoreUnlockables.GetUnlockableById(unlockableId);
        string textureUrl = string.Empty;
        switch (quality)
        {
            case Quality.High:
                textureUrl = unlockable.icon_2_mq_url;
                break;
            case Quality.Medium:
                textureUrl = unlockable.icon_2_mq_url;
                break;
            case Quality.Low:
                textureUrl = unlockable.icon_2_lq_url;
                break;
        }

        StartCoroutine(DownloadImage(textureUrl, "Icon"));
    }
    /// <summary>
    /// Ignores an unchanged value. On a change it calls the base DisplayLocalAvatar directly,
    /// skipping the reset and layout, so the current sprites stay until the new textures replace
    /// them.
    /// </summary>
    public void QualityChanged(Quality quality)
    {
        if (this.quality == quality)
            return;
        this.quality = quality;
        base.DisplayLocalAvatar();
    }

    public override void SetUpPrimaryColor(string hexaColor)
    {
        if(setColorToTeamColor)
        {
            // This local variable hides the color field, so the field is not updated here.
            Color color = Singleton<CTFMultiplayerData>.Instance.GetMyTeamColor(PhotonNetwork.player);
            iconImage.color = color;
            ringProceduralImage.color = color;
            patternImage.color = color;
        }
        else
        {
            base.SetUpPrimaryColor(hexaColor);
        }
    }
    public override void SetUpPrimaryColor(Color color)
    {
        if (setColorToTeamColor)
        {
             color = Singleton<CTFMultiplayerData>.Instance.GetMyTeamColor(PhotonNetwork.player);
            iconImage.color = color;
            ringProceduralImage.color = color;
            patternImage.color = color;
        }
        else
        {
            base.SetUpPrimaryColor(color);
        }
    }
}
