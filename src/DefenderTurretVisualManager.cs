/*
 * Dresses the turret in the user's equipped pattern and primary colour. On wake it loads two asset
 * stores from Resources and subscribes to quality changes. Start colours the fuse particles and
 * the pattern sprite from the stored primary colour and starts downloading the equipped turret
 * pattern. The download picks an address by quality, goes through the cache controller, sets
 * texture filtering for the current quality and ends in SetPattern. A later quality change repeats
 * the load so the pattern matches the new level.
 */
using System.Collections;
using System.Collections.Generic;
using NUnit.Framework;
using UnityEngine.Networking;
using UnityEngine;

public class DefenderTurretVisualManager : MonoBehaviour, IQualitySubscriber
{
	private ParticleSystem Fuse;
	public SpriteRenderer patternRender;
	private AgentStoreUserEquipUnlockables agentStoreUserEquipUnlockables;
	private AgentStoreUnlockables agentStoreUnlockables;

	private Quality quality;

	/// <summary>
	/// Target sprite size and scale: a pattern texture of any resolution is scaled to show as 145
	/// by 209 texels, times 3.3.
	/// </summary>
	private Vector2 defaultPatternSize = new Vector2 (145, 209);
	private Vector2 defaultPatternScale = new Vector2 (3.3f, 3.3f);

	private void Awake ()
	{
		Fuse = transform.Find ("Fuse").GetComponent<ParticleSystem>();
		agentStoreUserEquipUnlockables = Resources.Load<AgentStoreUserEquipUnlockables>("ScriptableObjects/AgentStoreUseEquipUnlockables");
		agentStoreUnlockables = Resources.Load<AgentStoreUnlockables> ("ScriptableObjects/AgentStoreUnlockables");

		Singleton<QualityController>.Instance.Subscribe(this, gameObject);
		quality = Singleton<QualityController>.Instance.GetQuality();
	}

	void Start ()
	{
		Color newColor;
		ColorUtility.TryParseHtmlString("#" + agentStoreUserEquipUnlockables.GetPrimaryColor(), out newColor);
		
		ParticleSystem.MainModule fuseMainModule = Fuse.main;
		fuseMainModule.startColor = new ParticleSystem.MinMaxGradient(newColor);

		LoadPatternTextureFromServer();
		SetUpPrimaryColor ();
	}

	public void SetPattern(Texture2D texture2d)
	{
		Sprite sprite = 
			Sprite.Create(texture2d, new Rect(0, 0, 
				texture2d.width, texture2d.height),
				new Vector2(0.5f, 0.5f));

		patternRender.sprite = sprite;

		// Divides the target size by the texture size and multiplies component-wise by the scale;
		// a 290 by 418 texture gives 0.5 × 3.3 = 1.65 on both axes.
		patternRender.gameObject.transform.localScale = 
			new Vector2(defaultPatternSize.x / texture2d.width, 
				defaultPatternSize.y / texture2d.height) * defaultPatternScale;
	}

	public void LoadPatternTextureFromServer()
	{
		string unlockableId = agentStoreUserEquipUnlockables.GetUserEquippedUnlockableUnlockableIdByCategoryUID("TURRETPATTERN");
		Unlockable unlockable = agentStoreUnlockables.GetUnlockableById(unlockableId);

		string url = string.Empty;
		// High and Medium both use the mq address. A quality outside these three leaves the
		// address empty, and nothing is downloaded.
		if (quality == Quality.High)
		{
			url = unlockable.turret_mq_url;
		}
		else if (quality == Quality.Low)
		{
			url = unlockable.turret_lq_url;
		}
		else if (quality == Quality.Medium)
		{
			url = unlockable.turret_mq_url;
		}
		
		if (url.Length > 0)
		{
			StartCoroutine (DownloadImage (url));
		}
	}

	private IEnumerator DownloadImage (string url)
	{
		Texture2D tex;
		// A 4 by 4 placeholder; LoadImageIntoTexture replaces its size and contents with the
		// downloaded image.
		tex = new Texture2D (4, 4, TextureFormat.DXT1, false);

		bool fromCache = false;
		// CheckCache returns the address to load and sets fromCache. Only a fresh download without
		// an error is saved back to the cache.
		WWW www = new WWW (Singleton<CacheController>.Instance.CheckCache (url, ref fromCache));

		yield return www;

		if (!fromCache && string.IsNullOrEmpty(www.error))
		{
			Singleton<CacheController>.Instance.SaveInCache(url, www);
		}

		www.LoadImageIntoTexture(tex);

		// Reads the controller's quality when the download completes rather than the field, so
		// filtering follows the level current at that moment.
		switch (Singleton<QualityController>.Instance.GetQuality())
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
		}
		

		SetPattern (tex);
	}
	
	public void SetUpPrimaryColor ()
	{
		Color newColor;
		ColorUtility.TryParseHtmlString("#" + agentStoreUserEquipUnlockables.GetPrimaryColor(), out newColor);
		
		patternRender.color = newColor;
	
	}

	public void QualityChanged(Quality quality)
	{
		if (this.quality == quality)
		{
			return;
		}

		this.quality = quality;
		LoadPatternTextureFromServer();
	}
}
