/*
 * Switches a UI background between a procedurally generated gradient and a fixed low-quality
 * texture, depending on the quality level. Awake subscribes to QualityController and applies the
 * level that Subscribe returns. Every enable re-reads the level at the end of the frame, so a
 * change made while the object was inactive is picked up. QualityChanged ignores a repeat of the
 * level it last applied.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using SyneZa;

public class BackgroundSpaceQualitySubscriber : MonoBehaviour, IQualitySubscriber
{

	Quality quality;

	RuntimeGradientExample procedrualBackground;
	RawImage backgroundImage;
	public Texture lowQualityBackground;
	
	void Awake()
	{
		procedrualBackground = GetComponent<RuntimeGradientExample>();
		backgroundImage = GetComponent<RawImage>();
		QualityChanged(QualityController.Instance.Subscribe(this,gameObject));
	}
		
	void OnEnable()
	{
		StartCoroutine(OnEnableAction());
	}
	
	IEnumerator OnEnableAction()
	{
		yield return new WaitForEndOfFrame();
		QualityChanged(QualityController.Instance.GetQuality());
	}
	
	public void QualityChanged(Quality quality)
	{
		if (this.quality == quality)
			return;
		else
			this.quality = quality;
		
		// High and Medium both keep the gradient generator running, with a white tint so its
		// output shows untinted; any other level swaps to the static texture with a blue tint.
		if (quality == Quality.High || quality == Quality.Medium)
		{
			backgroundImage.color = Color.white;
			procedrualBackground.enabled = true;
		}
		else
		{
			procedrualBackground.enabled = false;
			backgroundImage.texture = lowQualityBackground;
			backgroundImage.color = BMColor.SpaceBackgroundBlue();
		}
	}
}
