/*
 * Launches a laser at a random speed along its facing direction and, if shouldAccelerate is set,
 * speeds it up every frame until it starts dying.
 */
using System.Collections;
using UnityEngine;

public class DefenderLaserMovement : MonoBehaviour
{

	public Vector2 speedRange = new Vector2 (1000,2000);
	public float accelerationRate = 1.02f;
    public bool shouldAccelerate;

	private Rigidbody2D body2d;
	private DeathScript deathScript;

	void Awake()
	{
		body2d = (Rigidbody2D) GetComponent (typeof(Rigidbody2D));
		deathScript = (DeathScript) this.GetComponent (typeof(DeathScript));
	}
	
	void OnEnable() 
	{
		StartCoroutine (OnEnableAction ());
	}

	/// <summary>
	/// Waiting to the end of the frame lets a rotation set after activation, as the spawner does on
	/// newly instantiated lasers, count. The velocity points along z + 180 degrees, so a speed of
	/// 1500 at z = 0 gives (-1500, 0).
	/// </summary>
	IEnumerator OnEnableAction()
	{
		yield return new WaitForEndOfFrame ();

		float speed = Random.Range (speedRange.x, speedRange.y);
		body2d.velocity = new Vector2 (speed * Mathf.Cos ((transform.eulerAngles.z + 180)* Mathf.Deg2Rad), speed * Mathf.Sin ((transform.eulerAngles.z + 180)* Mathf.Deg2Rad));
	}

	void Update()
	{
		if (shouldAccelerate && deathScript.dying == false) 
		{
            // Multiplies the velocity by accelerationRate once per frame, so the gain depends on
            // frame rate.
            body2d.velocity = new Vector2(body2d.velocity.x * accelerationRate, body2d.velocity.y * accelerationRate);
        }

    }
}
