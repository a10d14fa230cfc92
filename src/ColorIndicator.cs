/*
 * Tints two sprites from one HSB color that SetHue and SetSaturationBrightness update, then
 * reapply through ApplyColor.
 */
using UnityEngine;

public class ColorIndicator : MonoBehaviour {

	public tk2dBaseSprite playBg;
	public tk2dBaseSprite boardBg;

	private HSBColor color = new HSBColor ();

	void Start () {
	}

	void ApplyColor () {

		Color normalColor = color.ToColor ();
		normalColor.a = 1.0f;

		playBg.color = normalColor;
		// If any channel is above 0.5 the board is darkened by 0.055 per channel, otherwise
		// lightened, clamped to 0..1; for example, (0.6, 0.2, 0.2) gives (0.545, 0.145, 0.145).
		if(normalColor.r > 0.5f || normalColor.g > 0.5f || normalColor.b > 0.5f) {
			boardBg.color = new Color( Mathf.Clamp01(normalColor.r-0.055f), Mathf.Clamp01(normalColor.g-0.055f), Mathf.Clamp01(normalColor.b-0.055f));
		} else {
			boardBg.color = new Color( Mathf.Clamp01(normalColor.r+0.055f), Mathf.Clamp01(normalColor.g+0.055f), Mathf.Clamp01(normalColor.b+0.055f));
		}

		
		Debug.Log ("playBg : " + playBg.color);
	}

	void SetHue (float hue) {
		Debug.Log ("SetHue");
		color.h = hue;
		ApplyColor ();
	}

	void SetSaturationBrightness (Vector2 sb) {
		Debug.Log ("SetSaturationBrightness");
		color.s = sb.x;
		color.b = sb.y;
		ApplyColor ();
	}
}
