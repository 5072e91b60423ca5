/*
 * Plays or stops a dust particle system according to the graphics quality, which it subscribes to
 * at wake and checks again after each enable. It also keeps its own copy of the start speed so the
 * speed can be raised in steps.
 */
using UnityEngine;
using System.Collections;

public class PlatformDustSpeedController : MonoBehaviour, IQualitySubscriber {

    float startSpeed;
    ParticleSystem particleSystem;
    Quality quality;

    void Awake() {
        particleSystem = GetComponent<ParticleSystem>();
        var main = particleSystem.main;
        // Reads only the constant part of the start speed. Each IncrementHorizontalSpeed call adds
        // 30 to this cached value, so 10 becomes 40 and then 70.
        startSpeed = main.startSpeed.constant;
        QualityChanged( Singleton<QualityController>.Instance.Subscribe(this, gameObject) );
    }

    void OnEnable() {
        StartCoroutine(OnEnableAction());
    }

    IEnumerator OnEnableAction() {
        yield return new WaitForEndOfFrame();
        QualityChanged(Singleton<QualityController>.Instance.GetQuality());
    }

    public void IncrementHorizontalSpeed() {
        startSpeed += 30;
        var main = particleSystem.main;
        main.startSpeed = new ParticleSystem.MinMaxCurve(this.startSpeed);
    }

    public void QualityChanged(Quality quality) {
        // The field starts at the enum's default value, so a first report equal to it changes
        // nothing. The end-of-frame check after enable acts only if the quality differs from the
        // last one applied.
        if( this.quality == quality ) { return; }
        this.quality = quality;

        // Medium and Low both stop and clear the particles; any other quality clears them and
        // starts playing again.
        if( quality == Quality.Medium || quality == Quality.Low ) {
            particleSystem.Stop();
            particleSystem.Clear();
        } else {
            particleSystem.Clear();
            particleSystem.Play();
        }
    }
}
