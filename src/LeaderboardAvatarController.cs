/*
 * Shows a leaderboard entry's avatar at a 60 by 60 base size, looking up gender and equipped items
 * by student id. currentStudentId must be set before the layout step, because that step reads the
 * gender by this id. Clear hides every image, and the base DisplayLeaderboardAvatar enables them
 * again. Quality changes redisplay the current student, if there is one.
 */
using UnityEngine;
using UnityEngine.UI.ProceduralImage;
public class LeaderboardAvatarController : AvatarControllerBase, IQualitySubscriber
{

    public override void Awake()
    {
        base.Awake();
        Singleton<QualityController>.Instance.Subscribe(this, gameObject);
        // The base DisplayLeaderboardAvatar reads this asset, and base Awake does not load it.
        leaderBoardPlayerEquipUnlockables = Resources.Load<LeaderboardPlayersEquipUnlockables>("ScriptableObjects/AllPlayersEquipUnlockablesforLearderboard");
    }
    public override void DisplayLeaderboardAvatar(string studentId)
    {
        // Set first because SetupAvatarBaseSetting looks up the gender by this id.
        currentStudentId = studentId;
        ResetAvatarVisuals();
        SetupAvatarBaseSetting();
        base.DisplayLeaderboardAvatar(studentId);
    }

    public override void SetupAvatarBaseSetting()
    {
        if (Singleton<Data>.Instance.currentLeaderboard.PlayerGender(currentStudentId) == true)
        {
            avatarBase.sprite = femaleAvatarSprite;
            visorRectTransform.anchoredPosition = new Vector2(0.5f, 0.5f);
            visorRectTransform.localPosition = new Vector3(-1.5f, 7.94f, 0);
            visorRectTransform.sizeDelta = new Vector2(36.81f, 31.29f);
        }
        else
        {
            avatarBase.sprite = maleAvatarSprite;
            visorRectTransform.anchoredPosition = new Vector2(0.5f, 0.5f);
            visorRectTransform.localPosition = new Vector3(-2.058f, 8.522f, 0f);
            visorRectTransform.sizeDelta = new Vector2(37.885f, 31.976f);
        }
        avatarBaseRectTransform.anchoredPosition = new Vector2(0.5f, 0.5f);
        avatarBaseRectTransform.localPosition = new Vector2(0, 0);
        avatarBaseRectTransform.sizeDelta = new Vector2(60f, 60f);
    }
    public override void Clear()
    {
        visorImage.enabled = false;
        avatarBase.enabled = false;

        iconImage.enabled = false;

        patternImage.enabled = false;
        ringProceduralImage.enabled = false;
        ResetAvatarVisuals();
    }

    public void QualityChanged(Quality quality)
    {
        if (this.quality == quality)
            return;
        this.quality = quality;
        // Skips the reload when no student has been shown, and calls the base directly so the
        // reset and layout are not repeated.
        if (!string.IsNullOrEmpty(currentStudentId))
        {
            base.DisplayLeaderboardAvatar(currentStudentId);
        }
    }
}
