/*
 * Disables the player's movement temporarily, for example after damage. Disable starts one timed
 * period unless one is already running or the movement script reports itself disabled. During the
 * period, flashing objects are shown and flashed, damage particle systems play, and movement stays
 * off for the delay the movement script supplies. Start resolves the movement script, so Disable
 * relies on Start having run.
 */
using UnityEngine;
using System.Collections;

public class PlayerDisabler : MonoBehaviour
{
	public GameObject[] flashingObjects;
	public ParticleSystem[] NonLoopingDamageSystems;
	
	private IPlayerMovement movementScript;
	private bool isDisabled = false;

	void Start()
	{
		movementScript = gameObject.GetComponent(typeof(IPlayerMovement)) as IPlayerMovement;
		
		foreach (GameObject flasher in flashingObjects)
		{
			flasher.SetActive(false);
		}
	}
	
	public bool Disable()
	{
		// Returns true only when a new disable period begins, which lets callers tell a fresh hit
		// from one that was ignored.
		if (isDisabled || movementScript.IsDisabled())
			return false;

		StartCoroutine(TemporarilyDisable());
		return true;
	}
	
	private IEnumerator TemporarilyDisable()
	{
		isDisabled = true;
		
		foreach (GameObject flasher in flashingObjects)
		{
			flasher.SetActive(true);
			flasher.GetComponent<FlashingObject>().FlashObject();
		}
		
		foreach (ParticleSystem damageSystem in NonLoopingDamageSystems)
		{
			damageSystem.Play();
		}
		movementScript.Disable();
		// The duration comes from the movement script, so each movement implementation sets its
		// own recovery time.
		yield return new WaitForSeconds(movementScript.GetDisabledDelay());
		movementScript.Enable();
		
		foreach (GameObject flasher in flashingObjects)
		{
			flasher.SetActive(false);
		}
		
		// The flag is cleared only after movement is re-enabled, so Disable stays refused for the
		// whole period.
		isDisabled = false;
	}
}

/// <summary>
/// Contract that PlayerDisabler needs from whatever component moves the player, found on the same
/// object.
/// </summary>
public interface IPlayerMovement
{
	float GetDisabledDelay();
	bool IsDisabled();
	void Disable();
	void Enable();
}
