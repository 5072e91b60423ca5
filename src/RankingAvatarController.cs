/*
 * Shows a player's avatar in a ranking list at a 60x60 layout, built on AvatarControllerBase. The
 * DisplayMultiplayerAvatar override stores the ids and loads visuals per student from
 * multiplayerGameEquipUnlockablesForPlayer. The two BaseDisplayMultiplayerAvatar overloads instead
 * clear the visuals and draw through the base class, from either a team Color or a color id, then
 * reapply this class's layout. The icon, pattern and visor setters also write textures back into
 * the per-student store. Quality changes redraw a displayed avatar through the base path.
 */
using UnityEngine;
using DG.Tweening;

public class RankingAvatarController : AvatarControllerBase, IQualitySubscriber
{
	public override void Awake()
	{
		base.Awake();
		// Subscribes before any avatar is displayed, so early quality callbacks return at the
		// isAvatarDisplayed check.
		Singleton<QualityController>.Instance.Subscribe(this, gameObject);
		ResetAvatarVisuals();
	}

	public override void DisplayMultiplayerAvatar(string studentId, bool isLocal, string colorId, string iconId, string visorId, string patternId, bool isGirl)
	{
		this.isGirl = isGirl;
		// Uses the isGirl value assigned on the line above to pick the sprite and visor layout.
		SetupAvatarBaseSetting();
		currentStudentId = studentId;
		iconUnlockableId = iconId;
		patternUnlockableId = patternId;
		visorUnlockableId = visorId;
		colorUnlockableId = colorId;
		isLocalPlayer = isLocal;
		isAvatarDisplayed = true;

		// Reads visuals by currentStudentId, so it must run after the ids are stored.
		SetupUnlockables();
	}

	public void BaseDisplayMultiplayerAvatar(string studentId, bool isLocal, Color teamColor, string iconId, string visorId, string patternId, bool isGirl)
	{
		// Clears the previous visuals before the base draw.
		ResetAvatarVisuals();
		base.DisplayMultiplayerAvatar(studentId, isLocal, teamColor, iconId, visorId, patternId, isGirl);
		// Reapplied after the base draw so this class's 60x60 layout is the last one written.
		SetupAvatarBaseSetting();
	}

	public void BaseDisplayMultiplayerAvatar(string studentId, bool isLocal, string colorId, string iconId, string visorId, string patternId, bool isGirl)
	{
		ResetAvatarVisuals();
		base.DisplayMultiplayerAvatar(studentId, isLocal, colorId, iconId, visorId, patternId, isGirl);
		SetupAvatarBaseSetting();
	}

	public override void SetupAvatarBaseSetting()
	{
		if (isGirl) {
			avatarBase.sprite = femaleAvatarSprite;
			visorRectTransform.anchoredPosition = new Vector2(0.5f, 0.5f);
			// Hand-tuned visor offset and size for the female sprite at the smaller 60x60 base;
			// these numbers differ from the 80x80 controller.
			visorRectTransform.localPosition = new Vector3(-1.49f, 8.48f, 0);
			visorRectTransform.sizeDelta = new Vector2(37.02f, 37.821f);
		} else {
			avatarBase.sprite = maleAvatarSprite;
			visorRectTransform.anchoredPosition = new Vector2(0.5f, 0.5f);
			visorRectTransform.localPosition = new Vector3(-1.77f, 9f, 0);
			visorRectTransform.sizeDelta = new Vector2(38, 38);
		}

		avatarBaseRectTransform.anchoredPosition = new Vector2(0.5f, 0.5f);
		avatarBaseRectTransform.localPosition = new Vector2(0, 0);
		// In both cases the base is centered in its parent at 60x60.
		avatarBaseRectTransform.sizeDelta = new Vector2(60, 60);
	}

	public void SetupUnlockables()
	{
		SetUpPrimaryColor(multiplayerGameEquipUnlockablesForPlayer.GetColorByStudentId(currentStudentId));

		Texture2D icon = multiplayerGameEquipUnlockablesForPlayer.GetIconByStudentId(currentStudentId);
		// The sprite spans the whole texture, from (0,0) to its width and height, with a centered
		// pivot.
		iconImage.sprite = Sprite.Create(icon, new Rect(0, 0, icon.width, icon.height), new Vector2(0.5f, 0.5f));

		Texture2D pattern = multiplayerGameEquipUnlockablesForPlayer.GetPatternByStudentId(currentStudentId);
		patternImage.sprite = Sprite.Create(pattern, new Rect(0, 0, pattern.width, pattern.height), new Vector2(0.5f, 0.5f));

		Texture2D visor = multiplayerGameEquipUnlockablesForPlayer.GetVisorByStudentId(currentStudentId);
		visorImage.sprite = Sprite.Create(visor, new Rect(0, 0, visor.width, visor.height), new Vector2(0.5f, 0.5f));
		// Clears any tint on the base sprite after the color is applied.
		avatarBase.color = Color.white;
	}

    public override void SetUpPrimaryColor(string hexaColor)
    {
        base.SetUpPrimaryColor(hexaColor);
    }

    public override void SetUpIcon(Texture2D texture2d)
    {
        base.SetUpIcon(texture2d);
		// Also stores the texture for currentStudentId in the per-player store.
		multiplayerGameEquipUnlockablesForPlayer.UpdateStudentIcon(currentStudentId, texture2d);
	}

    public override void SetupPattern(Texture2D texture2d)
    {
        base.SetupPattern(texture2d);
		multiplayerGameEquipUnlockablesForPlayer.UpdateStudentPattern(currentStudentId, texture2d);
	}

    public override void SetupVisor(Texture2D texture2d)
    {
        base.SetupVisor(texture2d);
		multiplayerGameEquipUnlockablesForPlayer.UpdateStudentVisor(currentStudentId, texture2d);
	}

    public override void Clear()
    {
        isAvatarDisplayed = false;
		// Also resets isGirl, so any layout applied before the next display call uses the male
		// sprite.
		isGirl = false;
        ResetAvatarVisuals();
    }

	public void QualityChanged(Quality quality)
	{
		// Returns when the level is unchanged or no avatar is displayed.
		if (this.quality == quality || !isAvatarDisplayed) {
			return;
		}

		this.quality = quality;
		// Passes the inherited color field rather than colorUnlockableId, as the team-Color
		// overload does.
		base.DisplayMultiplayerAvatar(currentStudentId, isLocalPlayer, color, iconUnlockableId, visorUnlockableId, patternUnlockableId, isGirl);
		// The layout is reapplied after the base redraw, as in BaseDisplayMultiplayerAvatar.
		SetupAvatarBaseSetting();
	}
}
