/*
 * Tints the Lightning child particles with the current student's colour, ranging from the colour
 * with each channel tripled down to the colour itself, then disables the component after Start.
 */
using UnityEngine;

public class DefenderSuperLaserVisualManager : MonoBehaviour {

	private ParticleSystem lightning;

	void Awake()
	{
		lightning = transform.Find ("Lightning").GetComponent<ParticleSystem> ();
	}
	void Start () {
		string color = Singleton<Data>.Instance.currentStudent.color;
		Color newColor = SyneZa.BMColor.CharacterColorFromString (color);

		ParticleSystem.MainModule lightningMainModule = lightning.main;
		lightningMainModule.startColor = new ParticleSystem.MinMaxGradient( new Color (newColor.r * 3, newColor.g * 3, newColor.b * 3), newColor);

		this.enabled = false;
	}
}
