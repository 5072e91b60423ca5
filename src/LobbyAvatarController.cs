/*
 * Shows a multiplayer lobby participant's avatar and saves each applied color and texture in
 * multiplayerGameEquipUnlockablesForPlayer under the participant's student id. The layout depends
 * on the game type: JetpackParty uses a 160 by 160 base, and any other type uses the CTF layout
 * with a 100 by 100 base that also resizes the pattern. The avatar starts as placeholders in
 * Awake, and Clear marks it as not displayed. Quality changes rebuild it only while it is
 * displayed.
 */
using UnityEngine;
using UnityEngine.UI.ProceduralImage;
public class LobbyAvatarController : AvatarControllerBase, IQualitySubscriber
{

    public override void Awake()
    {
        base.Awake();
        Singleton<QualityController>.Instance.Subscribe(this, gameObject);
        ResetAvatarVisuals();
    }

    public override void DisplayMultiplayerAvatar(string studentId, bool isLocal, string colorId, string iconId, string visorId, string patternId, bool isGirl)
    {
        Debug.Log("DisplayMultiplayerAvatar "+this.gameObject.name);

        // The base reads the isGirl field rather than its parameter when choosing the visor and
        // pattern, so the field is set first; the layout below also reads it.
        this.isGirl = isGirl;
        if(Singleton<Data>.Instance.currentGameType == GameType.JetpackParty)
        {
            SetupAvatarBaseSetting();
        }
        else
        {
            SetupAvatarBaseSettingCTF();
        }
        // Must be set before the base call, because the Setup overrides below save under this id
        // as the downloads complete.
        currentStudentId = studentId;
        base.DisplayMultiplayerAvatar(studentId, isLocal, colorId,iconId,visorId,patternId,isGirl);
    }

    public override void SetupAvatarBaseSetting()
    {
        Debug.Log("SetupAvatarBaseSetting" + this.gameObject.name);
        if (isGirl == true)
        {
            avatarBase.sprite = femaleAvatarSprite;
            visorRectTransform.anchoredPosition = new Vector2(0.5f, 0.5f);
            visorRectTransform.localPosition = new Vector3(-3f, 22f, 0f);
            visorRectTransform.sizeDelta = new Vector2(100f, 80f);
        }
        else
        {
            avatarBase.sprite = maleAvatarSprite;
            visorRectTransform.anchoredPosition = new Vector2(0.5f, 0.5f);
            visorRectTransform.localPosition = new Vector3(-4.52f, 22.79f, 0f);
            visorRectTransform.sizeDelta = new Vector2(100.52f, 81.44f);
        }
        avatarBaseRectTransform.anchoredPosition = new Vector2(0.5f, 0.5f);
        avatarBaseRectTransform.localPosition = new Vector2(0f,0f);
        avatarBaseRectTransform.sizeDelta = new Vector2(160f, 160f);

    }

    /// <summary>
    /// CTF layout: a smaller visor, plus a pattern rect that is moved and resized per gender, which
    /// the JetpackParty layout leaves as it is.
    /// </summary>
    private void SetupAvatarBaseSettingCTF()
    {
        if (isGirl == true)
        {
            avatarBase.sprite = femaleAvatarSprite;
               visorRectTransform.anchoredPosition = new Vector2(0.5f, 0.5f);
               visorRectTransform.localPosition = new Vector3(-2f, 14f, 0f);
            visorRectTransform.sizeDelta = new Vector2(61f, 53f);
            patternImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.5f, 0.5f);
            patternImage.GetComponent<RectTransform>().localPosition = new Vector2(-0.5f,-2f);
            patternImage.GetComponent<RectTransform>().sizeDelta = new Vector2(90f, 90f);



        }
        else
        {
            avatarBase.sprite = maleAvatarSprite;
            visorRectTransform.anchoredPosition = new Vector2(0.5f, 0.5f);
            visorRectTransform.localPosition = new Vector3(-3f, 14f, 0f);
            visorRectTransform.sizeDelta = new Vector2(63f, 53f);
            patternImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.5f, 0.5f);
            patternImage.GetComponent<RectTransform>().localPosition = new Vector2(0f, 0f);
            patternImage.GetComponent<RectTransform>().sizeDelta = new Vector2(100f, 100f);
        }
        avatarBaseRectTransform.anchoredPosition = new Vector2(0.5f, 0.5f);
        avatarBaseRectTransform.localPosition = new Vector2(0, 0);
        avatarBaseRectTransform.sizeDelta = new Vector2(100f, 100f);
    }
    /// <summary>
    /// Saves the hex string exactly as given, after the base has applied it.
    /// </summary>
    public override void SetUpPrimaryColor(string hexaColor)
    {
        base.SetUpPrimaryColor(hexaColor);

        multiplayerGameEquipUnlockablesForPlayer.SaveStudentColors(currentStudentId, hexaColor);

    }

    /// <summary>
    /// Each texture is saved after the base setup, which for the icon and visor also starts the
    /// next download.
    /// </summary>
    public override void SetUpIcon(Texture2D texture2d)
    {
        base.SetUpIcon(texture2d);
        multiplayerGameEquipUnlockablesForPlayer.SaveStudentIcon(currentStudentId, texture2d);
    }

    public override void SetupPattern(Texture2D texture2d)
    {
        base.SetupPattern(texture2d);
        multiplayerGameEquipUnlockablesForPlayer.SaveStudentPattern(currentStudentId,texture2d);
    }

    public override void SetupVisor(Texture2D texture2d)
    {
        base.SetupVisor(texture2d);
        multiplayerGameEquipUnlockablesForPlayer.SaveStudentVisor(currentStudentId,texture2d);
    }

    /// <summary>
    /// Resets only the look and the displayed flag; the stored ids remain.
    /// </summary>
    public override void Clear()
    {
        isAvatarDisplayed = false;
        ResetAvatarVisuals();
    }

    public void QualityChanged(Quality quality)
    {
        // Skips an unchanged quality and a hidden avatar. OnQualityChange replays
        // DisplayMultiplayerAvatar, which comes back through this class's override and applies the
        // layout again.
        if (this.quality == quality || !isAvatarDisplayed)
            return;
        this.quality = quality;
        OnQualityChange();
    }

}
