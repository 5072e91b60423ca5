/*
 * Caps the particle count of each particle system per quality level, clearing the systems and
 * optionally refilling them to the new cap. Awake gathers the systems, by default including
 * children, then subscribes to QualityController and applies the returned level. Each enable
 * re-reads the level at the end of the frame, and a repeat of the last applied level is ignored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ParticleMaxQualitySubscriber : MonoBehaviour, IQualitySubscriber
{
	public int maxHighQuality = 1000;
	public int maxMedQuality = 500;
	public int maxLowQuality = 200;
	
	public bool shouldBurstOnChange;
	public bool includeChildrenSystems = true;
	
	Quality quality;

	ParticleSystem[] particleSystems;
	
	void Awake()
	{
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
		
		// Every collected system gets the same cap for the level, so children cannot keep separate
		// limits here.
		foreach (ParticleSystem particle in particleSystems)
		{
			if (quality == Quality.High)
			{
                // main is a struct handle whose property setters write to the system. Clearing
                // afterwards removes particles left from the previous cap, so the new limit
                // applies at once.
                var main = particle.main;
                main.maxParticles = maxHighQuality;
                particle.Clear();
                // The burst requests exactly the cap; with Medium defaults it emits 500 into a
                // system limited to 500.
                if (shouldBurstOnChange)
					particle.Emit(maxHighQuality);
			}
			else if (quality == Quality.Medium)
			{
                var main = particle.main;
                main.maxParticles = maxMedQuality;
                particle.Clear();
				if (shouldBurstOnChange)
					particle.Emit(maxMedQuality);
			}
			else
			{
                var main = particle.main;
                main.maxParticles = maxLowQuality;
                particle.Clear();
				if (shouldBurstOnChange)
					particle.Emit(maxLowQuality);
			}
		}
	}
}
