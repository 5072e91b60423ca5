/*
 * Eases the main camera's orthographic size between originalZoom and originalZoom times zoomFactor
 * over duration seconds, once Zoom or UnZoom starts a transition.
 */
using UnityEngine;

public class CameraZoomControl : MonoBehaviour {

	public float originalZoom = 1152;
	private float zoomedOutZoom = 1500f;
	private float unzoomStartZoom = 1500f;
	public float zoomFactor = 1.3f;

	public float duration = 0.5f;

	private bool zoomOut = true;

	float elapsed = 0.0f;
	bool transition = false;

	void Start() 
	{
		Camera.main.orthographicSize = originalZoom;	
		// With the defaults this is 1152 × 1.3 = 1497.6.
		zoomedOutZoom = originalZoom * zoomFactor;
	}

	void Update () {

		if (transition) {
			
			elapsed += Time.deltaTime / duration;

			if (zoomOut) {
				
				Camera.main.orthographicSize = Mathf.Lerp (originalZoom, zoomedOutZoom, elapsed);	

			} else {
				Camera.main.orthographicSize = Mathf.Lerp (unzoomStartZoom, originalZoom, elapsed);
			}

			// && binds before ||, so either direction also ends once the size is at or below
			// originalZoom.
			if (zoomOut && Camera.main.orthographicSize >= zoomedOutZoom || Camera.main.orthographicSize <= originalZoom) {
				transition = false;
			}
		}		
	}

	public void Zoom () {
		zoomOut = true;

		transition = true;
		elapsed = 0;
	}

	public void UnZoom () {
		// Starting from the current size lets an unzoom begin partway through a zoom-out without a
		// jump.
		unzoomStartZoom = Camera.main.orthographicSize;
		zoomOut = false;

		transition = true;
		elapsed = 0;
	}
}
