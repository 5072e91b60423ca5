/*
 * Drives a two-sided progress display of four streak images per side, each paired with a particle
 * system, from an integer percent. Awake resolves all sixteen references by name through
 * ReferenceManager, Start draws the initial state, and SetPercent or AddPercent change percent and
 * redraw at once. UpdateBar splits percent into quarter bands: streaks below the current band are
 * full Blue with particles playing, the band's own streak is blended toward Blue, and streaks
 * above stay GreyBlueAlpha with particles stopped. Left and right sides are set identically in
 * every band.
 */
using UnityEngine;
using UnityEngine.UI;
using SyneZa;

public class ProgressBarController : MonoBehaviour
{
    // PRIVATE MEMBERS

    private Image streak1L;
    private Image streak2L;
    private Image streak3L;
    private Image streak4L;
    private Image streak1R;
    private Image streak2R;
    private Image streak3R;
    private Image streak4R;

    private ParticleSystem streak1LParticles;
    private ParticleSystem streak2LParticles;
    private ParticleSystem streak3LParticles;
    private ParticleSystem streak4LParticles;
    private ParticleSystem streak1RParticles;
    private ParticleSystem streak2RParticles;
    private ParticleSystem streak3RParticles;
    private ParticleSystem streak4RParticles;

    // PUBLIC MEMBERS

    public int percent;

    // PRIVATE METHODS

    void Awake()
    {
        // Each name must resolve through ReferenceManager to an object carrying the requested
        // component, because UpdateBar dereferences all sixteen fields without checking them.
        streak1L = ReferenceManager.Instance.Find("Streak1L").GetComponent<Image>();
        streak2L = ReferenceManager.Instance.Find("Streak2L").GetComponent<Image>();
        streak3L = ReferenceManager.Instance.Find("Streak3L").GetComponent<Image>();
        streak4L = ReferenceManager.Instance.Find("Streak4L").GetComponent<Image>();

        streak1R = ReferenceManager.Instance.Find("Streak1R").GetComponent<Image>();
        streak2R = ReferenceManager.Instance.Find("Streak2R").GetComponent<Image>();
        streak3R = ReferenceManager.Instance.Find("Streak3R").GetComponent<Image>();
        streak4R = ReferenceManager.Instance.Find("Streak4R").GetComponent<Image>();

        streak1LParticles = ReferenceManager.Instance.Find("Streak1LParticles").GetComponent<ParticleSystem>();
        streak2LParticles = ReferenceManager.Instance.Find("Streak2LParticles").GetComponent<ParticleSystem>();
        streak3LParticles = ReferenceManager.Instance.Find("Streak3LParticles").GetComponent<ParticleSystem>();
        streak4LParticles = ReferenceManager.Instance.Find("Streak4LParticles").GetComponent<ParticleSystem>();

        streak1RParticles = ReferenceManager.Instance.Find("Streak1RParticles").GetComponent<ParticleSystem>();
        streak2RParticles = ReferenceManager.Instance.Find("Streak2RParticles").GetComponent<ParticleSystem>();
        streak3RParticles = ReferenceManager.Instance.Find("Streak3RParticles").GetComponent<ParticleSystem>();
        streak4RParticles = ReferenceManager.Instance.Find("Streak4RParticles").GetComponent<ParticleSystem>();
    }

    // Use this for initialization
    void Start ()
    {
        // Unity runs Start after Awake, so the references exist here; this draws the bar for
        // whatever percent holds at startup, 0 unless it was set earlier.
        UpdateBar();
	}

    // PUBLIC METHODS

    public void SetPercent(int p)
    {
        percent = p;
        // Only the upper bound is enforced: 150 becomes 100, while a negative value is stored as
        // is and falls into the first band.
        percent = ( p <= 100 ) ? percent : 100;
        UpdateBar();
    }

    public void AddPercent(int p)
    {
        // The cap is applied after adding, so AddPercent(30) at 90 yields 100; a negative p lowers
        // the value with no floor.
        percent = percent + p;
        percent = (percent <= 100) ? percent : 100;
        UpdateBar();
    }

    private void UpdateBar()
    {
        // Bands are half-open: 0–24, 25–49, 50–74, 75–99, then 100 and above light everything, so
        // exactly 25 lands in the second band with streak 1 full.
        if (percent < 25)
        {
            // The blend weight is percent/25, so 10 gives 0.4 toward Blue; Color.Lerp clamps the
            // weight to 0..1, so a negative percent shows plain GreyBlueAlpha.
            Color c = Color.Lerp(BMColor.GreyBlueAlpha(), BMColor.Blue(), percent / 25.0f);

            streak1L.color = c;
            streak2L.color = BMColor.GreyBlueAlpha();
            streak3L.color = BMColor.GreyBlueAlpha();
            streak4L.color = BMColor.GreyBlueAlpha();

            streak1R.color = c;
            streak2R.color = BMColor.GreyBlueAlpha();
            streak3R.color = BMColor.GreyBlueAlpha();
            streak4R.color = BMColor.GreyBlueAlpha();

            streak1LParticles.Stop();
            streak2LParticles.Stop();
            streak3LParticles.Stop();
            streak4LParticles.Stop();
            streak1RParticles.Stop();
            streak2RParticles.Stop();
            streak3RParticles.Stop();
            streak4RParticles.Stop();
        }
        else if (percent < 50)
        {
            // The weight divides by the band's upper edge rather than its width, so this streak
            // starts half blended: 25 gives 0.5, 30 gives 0.6, and 49 gives 0.98.
            Color c = Color.Lerp(BMColor.GreyBlueAlpha(), BMColor.Blue(), percent / 50.0f);

            streak1L.color = BMColor.Blue();
            streak2L.color = c;
            streak3L.color = BMColor.GreyBlueAlpha();
            streak4L.color = BMColor.GreyBlueAlpha();

            streak1R.color = BMColor.Blue();
            streak2R.color = c;
            streak3R.color = BMColor.GreyBlueAlpha();
            streak4R.color = BMColor.GreyBlueAlpha();

            // Particles run only on fully lit streaks; the blending streak and those above are
            // stopped, so crossing a band edge in either direction toggles one pair.
            streak1LParticles.Play();
            streak2LParticles.Stop();
            streak3LParticles.Stop();
            streak4LParticles.Stop();
            streak1RParticles.Play();
            streak2RParticles.Stop();
            streak3RParticles.Stop();
            streak4RParticles.Stop();
        }
        else if (percent < 75)
        {
            // Same scheme: at 60 the third streak sits 0.8 of the way to Blue.
            Color c = Color.Lerp(BMColor.GreyBlueAlpha(), BMColor.Blue(), percent / 75.0f);

            streak1L.color = BMColor.Blue();
            streak2L.color = BMColor.Blue();
            streak3L.color = c;
            streak4L.color = BMColor.GreyBlueAlpha();

            streak1R.color = BMColor.Blue();
            streak2R.color = BMColor.Blue();
            streak3R.color = c;
            streak4R.color = BMColor.GreyBlueAlpha();

            streak1LParticles.Play();
            streak2LParticles.Play();
            streak3LParticles.Stop();
            streak4LParticles.Stop();
            streak1RParticles.Play();
            streak2RParticles.Play();
            streak3RParticles.Stop();
            streak4RParticles.Stop();
        }
        else if (percent < 100)
        {
            // At 80 the weight is 0.8; the fourth pair of particle systems stays off until percent
            // reaches 100.
            Color c = Color.Lerp(BMColor.GreyBlueAlpha(), BMColor.Blue(), percent / 100.0f);

            streak1L.color = BMColor.Blue();
            streak2L.color = BMColor.Blue();
            streak3L.color = BMColor.Blue();
            streak4L.color = c;

            streak1R.color = BMColor.Blue();
            streak2R.color = BMColor.Blue();
            streak3R.color = BMColor.Blue();
            streak4R.color = c;

            streak1LParticles.Play();
            streak2LParticles.Play();
            streak3LParticles.Play();
            streak4LParticles.Stop();
            streak1RParticles.Play();
            streak2RParticles.Play();
            streak3RParticles.Play();
            streak4RParticles.Stop();
        }
        else
        {
            // Reached at 100 or more, including a larger value assigned straight to percent, since
            // only SetPercent and AddPercent cap it.
            streak1L.color = BMColor.Blue();
            streak2L.color = BMColor.Blue();
            streak3L.color = BMColor.Blue();
            streak4L.color = BMColor.Blue();

            streak1R.color = BMColor.Blue();
            streak2R.color = BMColor.Blue();
            streak3R.color = BMColor.Blue();
            streak4R.color = BMColor.Blue();

            streak1LParticles.Play();
            streak2LParticles.Play();
            streak3LParticles.Play();
            streak4LParticles.Play();
            streak1RParticles.Play();
            streak2RParticles.Play();
            streak3RParticles.Play();
            streak4RParticles.Play();
        }
    }
}
