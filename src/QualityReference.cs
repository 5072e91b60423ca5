/*
 * Pairs a quality subscriber with the game object QualityController checks before notifying it.
 */
using UnityEngine;

public class QualityReference {

	public GameObject gameObject;
	public IQualitySubscriber qualitySubscriber;
	public QualityReference(GameObject gameObject, IQualitySubscriber qualitySubscriber)
	{
		this.gameObject = gameObject;
		this.qualitySubscriber = qualitySubscriber;
	}
}
