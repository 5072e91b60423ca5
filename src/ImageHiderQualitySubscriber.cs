/*
 * Shows or hides whichever renderers sit on this object (UI Image, RawImage, SpriteRenderer,
 * MeshRenderer), using a hide flag per quality level. Awake caches the renderers, subscribes to
 * QualityController and applies the returned level; each enable re-reads the level at the end of
 * the frame. The same flag is applied to all four renderers, so they switch together.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ImageHiderQualitySubscriber : MonoBehaviour, IQualitySubscriber {

	public bool hideForLow = true;
	public bool hideForHigh;
	public bool hideForMed;
	
	Quality quality;
	
	Image backgroundImage;
	RawImage backgroundRawImage;
	SpriteRenderer spriteRenderer;
	MeshRenderer meshRenderer;
	
	void Awake()
	{
		// Any of these four may be absent, in which case GetComponent yields null; the null checks
		// in QualityChanged let one script serve any mix of renderers.
		backgroundImage = GetComponent<Image>();
		backgroundRawImage = GetComponent<RawImage>();
		spriteRenderer = GetComponent<SpriteRenderer>();
		meshRenderer = GetComponent<MeshRenderer>();
		QualityChanged(QualityController.Instance.Subscribe(this, gameObject));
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
		
		// Each renderer's enabled state is the inverse of the flag for the current level. For
		// example, with hideForLow true and hideForMed false, switching Low to Medium turns every
		// found renderer back on.
		if (quality == Quality.High)
		{
			if (backgroundImage != null)
				backgroundImage.enabled = !hideForHigh;
			if (backgroundRawImage != null)
				backgroundRawImage.enabled = !hideForHigh;
			if (spriteRenderer != null)
				spriteRenderer.enabled = !hideForHigh;
			if (meshRenderer != null)
				meshRenderer.enabled = !hideForHigh;
		}
		else if (quality == Quality.Medium)
		{
			if (backgroundImage != null)
				backgroundImage.enabled = !hideForMed;
			if (backgroundRawImage != null)
				backgroundRawImage.enabled = !hideForMed;
			if (spriteRenderer != null)
				spriteRenderer.enabled = !hideForMed;
			if (meshRenderer != null)
				meshRenderer.enabled = !hideForMed;
		}
		else
		{
			// Any level that is not High or Medium uses hideForLow.
			if (backgroundImage != null)
				backgroundImage.enabled = !hideForLow;
			if (backgroundRawImage != null)
				backgroundRawImage.enabled = !hideForLow;
			if (spriteRenderer != null)
				spriteRenderer.enabled = !hideForLow;
			if (meshRenderer != null)
				meshRenderer.enabled = !hideForLow;
		}
	}
}
