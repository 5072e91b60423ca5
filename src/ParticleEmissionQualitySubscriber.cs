/*
 * Scales particle emission rate per quality level, optionally bursting particles when the level
 * changes. Awake collects the systems on this object, or on it and its children, then subscribes
 * to QualityController and applies the returned level. Each enable re-reads the level at the end
 * of the frame. QualityChanged ignores repeats, sets each system's rate, restarts its object and,
 * if asked, emits a burst.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ParticleEmissionQualitySubscriber : MonoBehaviour, IQualitySubscriber
{
	public int emmissionHighQuality = 100;
	public int emmissionMedQuality = 50;
	public int emmissionLowQuality = 20;
	
	public bool shouldBurstOnChange;
	public bool includeChildrenSystems;
	
	Quality quality;
	
	ParticleSystem[] particleSystems;

	void Awake()
	{
		// includeChildrenSystems is read only here, so changing it after Awake has no effect.
		if (includeChildrenSystems)
			particleSystems = GetComponentsInChildren<ParticleSystem>();
		else
			particleSystems = GetComponents<ParticleSystem>();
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
		
		foreach (ParticleSystem particle in particleSystems)
		{
			// The emission module is a struct handle, and assigning rateOverTime through it writes
			// to the particle system itself.
			var em = particle.emission;
			
			if (quality == Quality.High)
			{
				em.rateOverTime = new ParticleSystem.MinMaxCurve(emmissionHighQuality);

				// Toggling the object off and on also disables and re-enables this script when a
				// system sits on the same object. That starts OnEnableAction again, and its
				// re-check stops at the equal-quality guard instead of looping.
				particle.gameObject.SetActive(false);
				particle.gameObject.SetActive(true);
				// The burst size equals the per-second rate; at High with defaults, 100 particles
				// appear at once.
				if (shouldBurstOnChange)
					particle.Emit(emmissionHighQuality);
			}
			else if (quality == Quality.Medium)
			{
				em.rateOverTime = new ParticleSystem.MinMaxCurve(emmissionMedQuality);

                particle.gameObject.SetActive(false);
                particle.gameObject.SetActive(true);
				if (shouldBurstOnChange)
					particle.Emit(emmissionMedQuality);
			}
			else
			{
				em.rateOverTime = new ParticleSystem.MinMaxCurve(emmissionLowQuality);
				
				particle.gameObject.SetActive(false);
                particle.gameObject.SetActive(true);
				if (shouldBurstOnChange)
					particle.Emit(emmissionLowQuality);
			}
		}
	}
}
