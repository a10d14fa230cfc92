/*
 * Scales this object down as it moves away from the scroll page's transform, recomputing only when
 * its x position has changed.
 */
using UnityEngine;

public class ScaleChanger : MonoBehaviour {

	public tk2dUIScrollPage scrollPage;

	float pageGap;
	float prevPositionX;
	Transform centerPosition;

	// Use this for initialization
	void Start () {
		centerPosition = scrollPage.transform;
		pageGap = scrollPage.PageGap;
	}
	
	// Update is called once per frame
	void Update () {
		if (prevPositionX == transform.position.x) {
			return;
		}

		float distance = Vector3.Distance (transform.position, centerPosition.position);
		// At distance 0 the scale is 1.0, at one page gap 0.6, and at two gaps 0.2.
		float scale = 0.6f + ((pageGap - distance) / pageGap * 0.4f);
		scale = Mathf.Clamp (scale, 0.2f, 1.0f);
		transform.localScale = Vector3.one * scale;

		prevPositionX = transform.position.x;
	}
}
