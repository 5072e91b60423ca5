/*
 * Tints a laser's two sprites and its dot particles from the player's color string. The spawner
 * calls it once on each new laser, after which the component disables itself.
 */
using UnityEngine;
using SyneZa;

public class DefenderLaserVisualManager : MonoBehaviour {

	private ParticleSystem tinyDots;
	private SpriteRenderer laser1;
	private SpriteRenderer laser2;

	void Awake () 
	{
		tinyDots = transform.Find ("TinyDots").GetComponent<ParticleSystem>();
		laser1 = transform.Find ("Laser1").GetComponent<SpriteRenderer>();
		laser2 = transform.Find ("Laser2").GetComponent<SpriteRenderer>();
	}

	public void SetColor(string colorString)
	{
		Color color = BMColor.CharacterColorFromString (colorString);
		ParticleSystem.MainModule psMainModule = tinyDots.main;
		// The two-color gradient gives each particle a random start color between the base color
		// with its channels tripled and the base color.
		psMainModule.startColor = new ParticleSystem.MinMaxGradient (new Color(color.r * 3, color.g * 3, color.b * 3),color);
		laser1.color = color;
		laser2.color = color;
		this.enabled = false;
	}
}
