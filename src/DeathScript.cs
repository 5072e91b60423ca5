using System.Collections;
using UnityEngine;

/// <summary>
/// Attach this script a game object and call the Die() function to get the basic death animation playing. Things to support
/// <list type="bullet">
/// <item>
/// <term>Particle Death</term>
/// <description>Attach a specific particle system on the Inspector for a specific explosion for those enemies that need particle deaths</description>
/// </item>
/// <item>
/// <term>State dependant drag after death</term>
/// <description>Uses gravityScale Var for setting death physics</description>
/// </item>
/// <item>
/// <term>Disable GameObject and or sprites, probably uses SkinnedMeshRenderer, and R2D</term>
/// </item>
/// </list>
/// </summary>
public class DeathScript : MonoBehaviour, IQualitySubscriber
{
  /// <summary>
  /// Time between exploding and dying
  /// </summary>
  public float explodeToDieTime = 2;

  /// <summary>
  /// Time between death call and hiding the sprite
  /// </summary>
  public float triggerToDeleteSprite;

  /// <summary>
  /// The delay from Die until the explosion plays and colliders turn off. The object is removed
  /// explodeToDieTime after that.
  /// </summary>
  public float triggerToExplodeTime;

  /// <summary>
  /// Particle system to use for this object (optional)
  /// </summary>
  public ParticleSystem explosion;

  public ParticleSystem lowQualityExplosion;

  public float photonInteractionVolume = 0.3f;

  public float photonOtherInteractionVolume = 0.1f;

  /// <summary>
  /// When false, the object and objectsToDelete are deactivated rather than destroyed, and OnEnable
  /// restores them for reuse.
  /// </summary>
  public bool shouldDestroy = true;

  public Color spriteColor = Color.white;

  public bool useWhiteSpriteColor = true;

  /// <summary>
  /// These gameobjects are deleted, their sprite renderers are set to clear
  /// </summary>
  public GameObject[] objectsToDelete;

  /// <summary>
  /// This list of particle systems are stopped on Death
  /// </summary>
  public ParticleSystem[] systemsToStop;
  [HideInInspector]
  public bool dying;

  public AudioClip[] playOnDeath;

  private float originalVolume;

  private PhotonView photonView;

  private AudioSource audioSource;

  private Quality quality;

  private void Awake()
  {
    // The starting volume is captured once, so QuietDeath and the Photon volume changes can be
    // undone when the object is re-enabled.
    audioSource = GetComponent<AudioSource>();
    photonView = GetComponent<PhotonView>();
    if (audioSource)
    {
      originalVolume = audioSource.volume;
    }

    // Quality only chooses between the two explosions, so the subscription happens only when a
    // low-quality one is set.
    if (lowQualityExplosion != null)
    {
      QualityChanged(QualityController.Instance.Subscribe(this, gameObject));
    }
  }


  private void OnEnable()
  {
    StartCoroutine(OnEnableAction());
  }

  // We do everything within a coroutine as an easy way to get the initial quality from the Quality Controller
  // We need to do this at the end of the frame if it is the first time creating a level this session
  private IEnumerator OnEnableAction()
  {
    // Re-enable resets run only on reused objects, because destroyed objects are never enabled
    // again.
    yield return new WaitForEndOfFrame();

    if (lowQualityExplosion != null)
    {
      QualityChanged(QualityController.Instance.GetQuality());
    }

    // The defaut Death class will destroy itself or disable itself
    if (!shouldDestroy)
    {
      // Reset variables when used externally
      dying = false;

      // Reset the sprite's color, used when de-foggging a re-usable fog bank
      if (GetComponent<SpriteRenderer>() != null && useWhiteSpriteColor)
      {
        GetComponent<SpriteRenderer>().color = spriteColor;
      }

      // Reactivate the gameobjects
      foreach (GameObject go in objectsToDelete)
      {
        go.SetActive(true);
      }

      if (explosion != null)
      {
        explosion.Stop();
      }

      if (lowQualityExplosion != null)
      {
        lowQualityExplosion.Stop();
      }

      SetColliders(true);

      // Restart the particle systems when this is re-used
      foreach (ParticleSystem particleSystem in systemsToStop)
      {
        particleSystem.Play();
      }

      if (audioSource)
      {
        audioSource.volume = originalVolume;
      }
    }
  }

  /// <summary>
  /// The dying flag makes repeat calls do nothing. It is cleared only by re-enabling a reusable
  /// object.
  /// </summary>
  public void Die()
  {
    if (!dying)
    {
      // Play the death sound
      if (audioSource != null && playOnDeath.Length > 0)
      {
        // Play a random death sound using the range of the length of the sounds
        audioSource.PlayOneShot(playOnDeath[Random.Range(0, playOnDeath.Length)]);
      }
      dying = true;
      // Start the death sequence
      StartCoroutine(ParticlesAndPhysicsAutomation());
      // Both coroutines start together. With triggerToExplodeTime 0.5 and explodeToDieTime 2, the
      // explosion plays at 0.5 s and the object goes at 2.5 s. If triggerToDeleteSprite is larger
      // than that total, the object is gone first and the sprite step never runs.
      StartCoroutine(DeletePicturesAndObjects());
    }
  }

  /// <summary>
  /// Suppresses the sound clip and plays the death
  /// </summary>
  public void QuietDeath()
  {
    // Cuts volume to a seventh, so 0.7 becomes 0.1. It stays lowered until OnEnable restores
    // originalVolume.
    if (audioSource != null && playOnDeath.Length > 0)
    {
      audioSource.volume = originalVolume / 7f;
    }
    Die();
  }

  /// <summary>
  /// Colliders go off locally before the RPC round-trip, so the object takes no further hits while
  /// waiting. Requires a PhotonView on this object.
  /// </summary>
  public void PhotonDeath()
  {
    // Turn off colliders so you can't touch them in the death sequence
    SetColliders(false);
    // PhotonTargets.All includes the sender. The method name string must match PhotonDeathRecieved
    // exactly.
    photonView.RPC("PhotonDeathRecieved", PhotonTargets.All, PhotonNetwork.player.ID);
  }

  /// <summary>
  /// The player who caused the death hears photonInteractionVolume, and everyone else hears
  /// photonOtherInteractionVolume.
  /// </summary>
  [PunRPC]
  public void PhotonDeathRecieved(int playerID)
  {
    if (PhotonNetwork.player.ID != playerID)
    {
      audioSource.volume = photonOtherInteractionVolume;
    }
    else
    {
      audioSource.volume = photonInteractionVolume;
    }

    Die();
  }

  // This is how you make the fogs disappear, almost a special case
  private IEnumerator DeletePicturesAndObjects()
  {
    yield return new WaitForSeconds(triggerToDeleteSprite);
    if (GetComponent<SpriteRenderer>() != null)
    {
      // Color.clear hides the sprite but keeps the renderer, so OnEnable can bring it back with
      // spriteColor.
      GetComponent<SpriteRenderer>().color = Color.clear;
    }
    foreach (GameObject go in objectsToDelete)
    {
      if (shouldDestroy)
      {
        Destroy(go);
      }
      else
      {
        go.SetActive(false);
      }
    }
    // This loop is in the coroutine intentionally for particle systems
    // that need to linger longer than the rest of the game object
    foreach (ParticleSystem ps in systemsToStop)
    {
      ps.Stop();
    }
  }

  /// <summary>
  /// Stop, rewind to 0 and Play restart the effect from the start even if it is already running.
  /// </summary>
  private IEnumerator ParticlesAndPhysicsAutomation()
  {
    yield return new WaitForSeconds(triggerToExplodeTime);
    // Automatically play the particle system if one is attached
    if (lowQualityExplosion != null & quality == Quality.Low)
    {
      lowQualityExplosion.Stop();
      lowQualityExplosion.time = 0;
      lowQualityExplosion.Play();
    }
    else if (explosion != null)
    {
      explosion.Stop();
      explosion.time = 0;
      explosion.Play();
    }
    // set the state of the object so it has a natural drop looking effect
    if (GetComponent<Rigidbody2D>() != null)
    {
      // Zero gravity and velocity hold the body where it died while the explosion plays.
      GetComponent<Rigidbody2D>().gravityScale = 0;
      GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
    }

    // Sometimes you don't want to explode the object until your animation is done
    // after that the colliders are disabled
    SetColliders(false);
    yield return new WaitForSeconds(explodeToDieTime);

    if (shouldDestroy)
    {
      // Destroy the game object, probably could/should just do the sprite renderer
      Destroy(gameObject);
    }
    else
    {
      // Deactivation stops this object's coroutines, and OnEnableAction resets state on the next
      // enable.
      gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// Toggles only the first collider of each of these four 2D types. Any other collider types are
  /// left unchanged.
  /// </summary>
  private void SetColliders(bool isOn)
  {
    if (GetComponent<PolygonCollider2D>() != null)
    {
      GetComponent<PolygonCollider2D>().enabled = isOn;
    }

    if (GetComponent<CircleCollider2D>() != null)
    {
      GetComponent<CircleCollider2D>().enabled = isOn;

    }

    if (GetComponent<BoxCollider2D>() != null)
    {
      GetComponent<BoxCollider2D>().enabled = isOn;
    }

    if (GetComponent<CapsuleCollider2D>() != null)
    {
      GetComponent<CapsuleCollider2D>().enabled = isOn;
    }
  }

  /// <summary>
  /// Stores the level that ParticlesAndPhysicsAutomation reads when choosing the explosion.
  /// </summary>
  public void QualityChanged(Quality quality)
  {
    if (this.quality == quality)
    {
      return;
    }
    this.quality = quality;
  }
}
