/*
 * Runs every child particle system only at High quality, and stops and empties them at Medium and
 * Low. The level comes from the QualityController subscription in Awake and from a re-check at the
 * end of the frame after each enable.
 */
using UnityEngine;
using System.Collections;

public class DustParticleQualitySubscriber : MonoBehaviour, IQualitySubscriber
{

	Quality quality;

	ParticleSystem[] ParticleSystems;
	
	void Awake()
	{
		ParticleSystems = GetComponentsInChildren<ParticleSystem>();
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
		
		if (quality == Quality.Medium || quality == Quality.Low)
		{
			foreach (ParticleSystem particle in ParticleSystems)
			{
				particle.Stop();
				particle.Clear();
			}

		}
		else
		{
			foreach (ParticleSystem particle in ParticleSystems)
			{
                // Clearing before Play drops any leftover particles, so the restart begins from an
                // empty system.
                particle.Clear();
                particle.Play();
			}
		}
	}
}
