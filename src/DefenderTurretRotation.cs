/*
 * Turns the turret every frame according to lockMode. In Free it faces the mouse pointer, in
 * OnTarget it faces the first object found with the Mathsteroid tag, and in None it leaves the
 * rotation alone. Both aiming modes zero the rigidbody's angular velocity and then set the
 * rotation directly.
 */
using UnityEngine;

public enum DefenderTurretLockMode
{
	Free,
	OnTarget,
	None
}

public class DefenderTurretRotation : MonoBehaviour {

	private Rigidbody2D body2d;
	private InputState inputState;
	private GameObject mathsteroid;
	public float rotationSpeed = 25.0f;
	public DefenderTurretLockMode lockMode = DefenderTurretLockMode.Free;

	void Awake()
	{
		body2d = GetComponent<Rigidbody2D> ();
		inputState = GetComponent<InputState> ();
	}

	void Update()
	{
		switch (lockMode)
		{
		case DefenderTurretLockMode.Free:

			float screenHalfWidthInUnits = Screen.width / PixelPerfectCamera.pixelsToUnits / 2;
			float screenHalfHeightInUnits = Screen.height / PixelPerfectCamera.pixelsToUnits / 2;

			Vector3 mousePos = Input.mousePosition;
			mousePos.z = -10;
			// ScreenToWorldPoint reads z as the depth from the camera, so z is set before
			// converting.
			mousePos = Camera.main.ScreenToWorldPoint(mousePos);
			body2d.angularVelocity = 0;

			Vector3 differenceVector = mousePos - transform.position;
			differenceVector.Normalize();

			// Atan2 gives the angle from the +x axis, and subtracting 90 turns the turret's up
			// side toward the target. A target straight to the right gives 0, so the rotation is
			// -90. Normalizing first leaves this angle unchanged.
			float rotationZ = Mathf.Atan2(differenceVector.y, differenceVector.x) * Mathf.Rad2Deg;
			transform.rotation = Quaternion.Euler(0f, 0f, rotationZ - 90);

			break;

		case DefenderTurretLockMode.OnTarget:
			// Looks the target up only when none is cached. If no object has the tag, mathsteroid
			// stays null and the turret is left as it is this frame.
			if(mathsteroid == null)
			{
				mathsteroid = GameObject.FindGameObjectWithTag ("Mathsteroid");
				if(mathsteroid == null)
				{
					break;
				}
			}

			body2d.angularVelocity = 0;

			Vector3 differenceVector2 = mathsteroid.transform.position - transform.position;
			differenceVector2.Normalize();

			float rotationZ2 = Mathf.Atan2(differenceVector2.y, differenceVector2.x) * Mathf.Rad2Deg;
			transform.rotation = Quaternion.Euler(0f, 0f, rotationZ2 - 90);

			break;

		case DefenderTurretLockMode.None:
			break;
		}
	}
}
