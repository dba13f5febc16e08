/*
 * Moves a marker up with the scrolling tiles at 0.3 of their current speed, scaled by frame time,
 * until it passes the top of the main camera's view.
 */
using UnityEngine;

public class DistanceMarker : MonoBehaviour {
	[HideInInspector]
	public TilesManager m_tilesManager;

	private Camera m_cam;

	void Awake() {
		m_tilesManager = GameObject.FindGameObjectWithTag("Tiles").GetComponent<TilesManager>();
		m_cam = Camera.main;
	}

	void LateUpdate () {
        // A viewport y above 1 lies beyond the top edge, so the marker stops there and stays put.
        if (m_cam.WorldToViewportPoint(transform.position).y <= 1f) {
            transform.Translate(Vector3.up * m_tilesManager.m_actSpeed * Time.deltaTime * 0.3f);
        }
	}
}
