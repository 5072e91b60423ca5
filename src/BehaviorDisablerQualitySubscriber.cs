/*
 * Enables or disables one chosen MonoBehaviour according to a per-level flag set in the inspector.
 * Awake subscribes to QualityController and applies the returned level. Start re-reads the level
 * once at the end of the first frame. Later changes arrive through QualityChanged, which skips a
 * repeat of the last applied level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BehaviorDisablerQualitySubscriber : MonoBehaviour, IQualitySubscriber {

	public bool disableForLow = true;
	public bool disableForHigh;
	public bool disableForMed;
	public MonoBehaviour behavior;
	
	Quality quality;
	
	void Awake()
	{
		QualityChanged(QualityController.Instance.Subscribe(this, gameObject));
	}
	
	void Start()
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
		
		// Before disabling, the target's coroutines are stopped, because disabling a component
		// does not halt coroutines it already started; re-enabling does not restart them.
		if (quality == Quality.High)
		{
			if (disableForHigh)
			{
				behavior.StopAllCoroutines();
				behavior.enabled = false;
			}
			else
				behavior.enabled = true;
		}
		else if (quality == Quality.Medium)
		{
			if (disableForMed)
			{
				behavior.StopAllCoroutines();
				behavior.enabled = false;
			}
			else
				behavior.enabled = true;
		}
		else
		{
			// Every level other than High and Medium is governed by disableForLow.
			if (disableForLow)
			{
				behavior.StopAllCoroutines();
				behavior.enabled = false;
			}
			else
				behavior.enabled = true;
		}
		
	}
}
