/*
 * Plays camera shakes only when the graphics quality is high. Awake caches the CameraShake
 * component, subscribes to QualityController and stores the quality level that Subscribe returns.
 * OnEnable reads the level again at the end of that frame. Each shake method sets the CameraShake
 * parameters and starts it only at Quality.High. LittleShake and TinyShake also do nothing while a
 * shake is running, whereas BigShake starts either way.
 */
using Thinksquirrel.CShake;
using System.Collections;
using UnityEngine;

public class CameraShakeQualityWrapper : MonoBehaviour, IQualitySubscriber
{
  private Quality quality;
  private CameraShake cameraShake;

  void Awake()
  {
    cameraShake = GetComponent<CameraShake>();
    QualityChanged(Singleton<QualityController>.Instance.Subscribe(this, gameObject));
  }

  void OnEnable()
  {
    StartCoroutine(OnEnableAction());
  }

  IEnumerator OnEnableAction()
  {
    yield return new WaitForEndOfFrame();
    QualityChanged(Singleton<QualityController>.Instance.GetQuality());
  }

  public void QualityChanged(Quality quality)
  {
    if (this.quality == quality) { return; }
    this.quality = quality;
  }

  public void BigShake()
  {
    if (quality == Quality.High)
    {
      cameraShake.numberOfShakes = 10;
  		cameraShake.rotationAmount = new Vector3(0.5f, 0.5f);
  		cameraShake.speed = 50f;
  		cameraShake.decay = 1f;
  		cameraShake.multiplyByTimeScale = false;
  		cameraShake.Shake();
    }
  }

  public void LittleShake()
  {
    if (quality == Quality.High && !cameraShake.IsShaking())
    {
      cameraShake.numberOfShakes = 1;
  		cameraShake.rotationAmount = new Vector3(0.2f, 0.2f);
  		cameraShake.speed = 30f;
  		cameraShake.decay = 1f;
  		cameraShake.multiplyByTimeScale = false;
  		cameraShake.Shake();
    }
  }

  public void TinyShake()
  {
    if (quality == Quality.High && !cameraShake.IsShaking())
    {
      cameraShake.numberOfShakes = 1;
  		cameraShake.rotationAmount = new Vector3(0.1f, 0.1f);
  		cameraShake.speed = 15f;
  		cameraShake.decay = 1f;
  		cameraShake.multiplyByTimeScale = false;
  		cameraShake.Shake();
    }
  }
}
