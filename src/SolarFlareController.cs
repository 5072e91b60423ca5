using System.Collections;
using UnityEngine;

/// <summary>
/// The sun on "FlareSunContainer" in Jetpack Party. Play starts one solar flare: once the question's
/// time is up its flares (the particle systems under it) erupt, and JetpackPartyEventController.
/// FlareErupting hits the local player unless the shield of a right answer is up. The flare spawner
/// ends the flare 15 s after it began.
/// </summary>
public class SolarFlareController : MonoBehaviour
{
    // After the 10 s answer window (TimeController.StartMathCountdown), before the flare ends.
    public float eruptSeconds = 11f;

    private Coroutine flareRoutine;

    public void Play()
    {
        if (flareRoutine != null)
        {
            StopCoroutine(flareRoutine);
        }
        flareRoutine = StartCoroutine(Flare());
    }

    private IEnumerator Flare()
    {
        yield return new WaitForSecondsRealtime(eruptSeconds);
        foreach (ParticleSystem flare in GetComponentsInChildren<ParticleSystem>())
        {
            flare.Play();
        }
        JetpackPartyEventController eventController = GameObject.FindGameObjectWithTag("EventController").GetComponent<JetpackPartyEventController>();
        if (!eventController.IsGameOver())
        {
            eventController.FlareErupting();
        }
    }
}
