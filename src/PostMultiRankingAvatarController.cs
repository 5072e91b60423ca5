/*
 * Shows one player's multiplayer avatar at an 80x80 layout, built on AvatarControllerBase.
 * DisplayMultiplayerAvatar stores the student id and unlockable ids and applies the body sprite
 * and visor layout for the gender. SetupUnlockables then reads that student's color, icon, pattern
 * and visor from multiplayerGameEquipUnlockablesForPlayer. The icon, pattern and visor setters
 * also write each new texture back into that per-student store. A quality change redraws a
 * displayed avatar through the base display path, using the ids kept from the last display call.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PostMultiRankingAvatarController : AvatarControllerBase, IQualitySubscriber
{
	public override void Awake()
	{
		base.Awake();
		// Subscribes before any avatar is shown, so a QualityChanged that arrives while
		// isAvatarDisplayed is still false is ignored.
		Singleton<QualityController>.Instance.Subscribe(this, gameObject);
		// Starts blank, and nothing is drawn until DisplayMultiplayerAvatar.
		ResetAvatarVisuals();
	}

	public override void DisplayMultiplayerAvatar(string studentId, bool isLocal, string colorId, string iconId, string visorId, string patternId, bool isGirl)
	{
		print("DisplayMultiplayerAvatar " + gameObject.name);
		print("studentId " + studentId);
		print("isLocal " + isLocal);
		print("colorId " + colorId);
		print("iconId " + iconId);
		print("visorId " + visorId);
		print("patternId " + patternId);
		print("isGirl " + isGirl);

		this.isGirl = isGirl;
		// The layout depends only on isGirl, so isGirl has to be assigned just before this call.
		SetupAvatarBaseSetting();
		currentStudentId = studentId;
		iconUnlockableId = iconId;
		patternUnlockableId = patternId;
		visorUnlockableId = visorId;
		colorUnlockableId = colorId;
		isLocalPlayer = isLocal;
		// Lets QualityChanged act on this avatar until Clear resets the flag.
		isAvatarDisplayed = true;

		// Looks everything up by currentStudentId, which is set above; the stored unlockable ids
		// are used only when QualityChanged redraws.
		SetupUnlockables();
	}

	public void SetupUnlockables()
	{
		SetUpPrimaryColor(multiplayerGameEquipUnlockablesForPlayer.GetColorByStudentId(currentStudentId));

		Texture2D icon = multiplayerGameEquipUnlockablesForPlayer.GetIconByStudentId(currentStudentId);
		// Each sprite covers the full texture, from (0,0) to its width and height, with a centered
		// pivot.
		iconImage.sprite = Sprite.Create(icon, new Rect(0, 0, icon.width, icon.height), new Vector2(0.5f, 0.5f));

		Texture2D pattern = multiplayerGameEquipUnlockablesForPlayer.GetPatternByStudentId(currentStudentId);
		patternImage.sprite = Sprite.Create(pattern, new Rect(0, 0, pattern.width, pattern.height), new Vector2(0.5f, 0.5f));

		Texture2D visor = multiplayerGameEquipUnlockablesForPlayer.GetVisorByStudentId(currentStudentId);
		visorImage.sprite = Sprite.Create(visor, new Rect(0, 0, visor.width, visor.height), new Vector2(0.5f, 0.5f));
		// Clears any tint on the base sprite.
		avatarBase.color = Color.white;
	}

	public override void SetupAvatarBaseSetting()
	{
		if (isGirl) {
			avatarBase.sprite = femaleAvatarSprite;
			// Hand-tuned offsets and sizes fit the visor to the female sprite at this controller's
			// 80x80 base; localPosition is written after anchoredPosition and sets the final
			// position.
			visorRectTransform.anchoredPosition = new Vector2(0.5f, 0.5f);
			visorRectTransform.localPosition = new Vector3(-1.59f, 11.36f, 0);
			visorRectTransform.sizeDelta = new Vector2(48.41f, 39.45f);
		} else {
			avatarBase.sprite = maleAvatarSprite;
			visorRectTransform.anchoredPosition = new Vector2(0.5f, 0.5f);
			visorRectTransform.localPosition = new Vector3(-2.08f, 11.5f, 0);
			visorRectTransform.sizeDelta = new Vector2(51.17f, 40.55f);
		}

		// In both cases the base is centered in its parent at 80x80.
		avatarBaseRectTransform.anchoredPosition = new Vector2(0.5f, 0.5f);
		avatarBaseRectTransform.localPosition = new Vector2(0, 0);
		avatarBaseRectTransform.sizeDelta = new Vector2(80, 80);
	}

    public override void SetUpPrimaryColor(string hexaColor)
    {
        base.SetUpPrimaryColor(hexaColor);
    }

    public override void SetUpIcon(Texture2D texture2d)
    {
        base.SetUpIcon(texture2d);
		// Records the texture for currentStudentId in the per-player store as well as showing it.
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
        // Cleared first, so a QualityChanged that arrives later returns early.
        isAvatarDisplayed = false;
        ResetAvatarVisuals();
    }

	public void QualityChanged(Quality quality)
	{
		// Skips a repeat of the current quality level, and skips avatars that are not displayed.
		if (this.quality == quality || !isAvatarDisplayed) {
			return;
		}

		this.quality = quality;
		Debug.Log("Post QualityChanged");
		// Redraws through the base implementation with the ids kept by DisplayMultiplayerAvatar,
		// which bypasses this class's override and its per-student lookup.
		base.DisplayMultiplayerAvatar(currentStudentId, isLocalPlayer, colorUnlockableId, iconUnlockableId, visorUnlockableId, patternUnlockableId, isGirl);
	}
}
