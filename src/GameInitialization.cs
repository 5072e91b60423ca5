/*
 * Holds a target frame rate field, and its Start method is empty.
 */
using UnityEngine;

public class GameInitialization : MonoBehaviour
{
	public int targetFrameRate = 5;

	void Start()
	{
	}
}
